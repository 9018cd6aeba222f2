/*
 * Keeps one GameManager as the static Instance; a later one removes only its own component, not
 * its GameObject. Start looks up the FloorScript on the Room/Floor object.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    [SerializeField]
    public FloorScript floorScriptRef;
    private static GameManager instance;
    public static GameManager Instance {
        get => instance;
        set => instance = value;
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(this);
        }
    }

    private void Start()
    {
        floorScriptRef = GameObject.Find("Room/Floor").GetComponent<FloorScript>();
    }
}
