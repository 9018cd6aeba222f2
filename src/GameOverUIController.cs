using UnityEngine;

/// <summary>
/// Has no behavior; both methods are empty.
/// </summary>
public class GameOverUIController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
