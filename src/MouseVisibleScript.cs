/*
 * Keeps the cursor unlocked and visible. It applies this once in Start and again every frame, so
 * changes made elsewhere are undone within a frame.
 */
using UnityEngine;

public class MouseVisibleScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        if (Cursor.lockState != CursorLockMode.None)
        {
            Cursor.lockState = CursorLockMode.None;
        }

        if (!Cursor.visible)
        {
            Cursor.visible = true;
        }
    }

    void Update()
    {
        // Assigns only when the state differs from the wanted one.
        if (Cursor.lockState != CursorLockMode.None)
        {
            Cursor.lockState = CursorLockMode.None;
        }

        if (!Cursor.visible)
        {
            Cursor.visible = true;
        }
    }
}
