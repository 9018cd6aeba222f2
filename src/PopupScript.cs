/*
 * Toggles a panel with the Escape key and records the state in isPauseOpen.
 */
using UnityEngine;

public class PopupScript : MonoBehaviour
{
    public GameObject panel;
    bool isPauseOpen;

    void Start()
    {
        isPauseOpen = false;
        panel.SetActive(false);
    }

    public void Update()
    {
        // Open and Close leave isPauseOpen unchanged, so the next Escape follows the flag, not the
        // panel's visibility.
        if (Input.GetKeyDown(KeyCode.Escape) && isPauseOpen == false)
        {
            Open();
            isPauseOpen = true;
        }
        else if (Input.GetKeyDown(KeyCode.Escape) && isPauseOpen == true)
        {
            Close();
            isPauseOpen = false;
        }
    }

    public void Open()
    {
        panel.SetActive(true);
    }

    public void Close()
    {
        panel.SetActive(false);
    }
}
