/*
 * At Start, removes nodes along four wall lines from the floor graph so that paths route around
 * the cubicle. The lines run 5 units forward and 5 units right from its corner, 2.55 units across
 * the far forward end, and 5 units forward from the far right end.
 */
using UnityEngine;

public class CubicleScript : MonoBehaviour
{
    void Start()
    {
        FloorScript.Instance.Graph.RemoveNodesInLine(transform.position, transform.position + (transform.forward * 5f));
        FloorScript.Instance.Graph.RemoveNodesInLine(transform.position, transform.position + (transform.right * 5f));

        FloorScript.Instance.Graph.RemoveNodesInLine(transform.position + (transform.forward * 5f), transform.position + (transform.forward * 5f) + (transform.right * 2.55f));
        FloorScript.Instance.Graph.RemoveNodesInLine(transform.position + (transform.right * 5f), transform.position + (transform.right * 5f) + (transform.forward * 5f));
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
