using UnityEngine;

public class SmokeController : MonoBehaviour
{
    void Start()
    {
        // Each smoke object raises the meter by 1 when it spawns and lowers it by 1 again when it
        // is destroyed.
        OSHA_Controller.ChangeCurrentViolationLevel(1);
    }

    void OnDestroy()
    {
        OSHA_Controller.ChangeCurrentViolationLevel(-1);
    }
}
