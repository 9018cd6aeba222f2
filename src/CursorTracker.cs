/*
 * Keeps this UI element on the mouse position each frame while the cursor is confined, so it
 * serves as an on-screen cursor.
 */
using UnityEngine;
using UnityEngine.UI;

public class CursorTracker : MonoBehaviour
{
    [SerializeField] private Image activeCursorDisplay;

    void LateUpdate()
    {
        if(Cursor.lockState == CursorLockMode.Confined)
        {
            transform.position = Input.mousePosition;
        }
    }
}
