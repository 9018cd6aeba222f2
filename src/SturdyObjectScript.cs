/*
 * Blocks the grid nodes under this object when it starts. It steps through a rectangle on its own
 * right and forward axes at node spacing and snaps each point to the grid; RemoveNode ignores
 * points that fall off the grid.
 */
using UnityEngine;

public class SturdyObjectScript : MonoBehaviour
{
    [SerializeField]
    private float front;

    [SerializeField]
    private float back;

    [SerializeField]
    private float left;

    [SerializeField]
    private float right;

    private void Start()
    {
        for (float x = -left; x <= right; x += Graph.NODE_INTERVAL)
        {
            for (float z = -back; z <= front; z += Graph.NODE_INTERVAL)
            {
                Vector3 position = this.transform.position;
                position += transform.right * x;
                position += transform.forward * z;
                // Graph keys all sit at y = 0, so lookups would miss unless y is zeroed.
                position = new Vector3(position.x.RoundToNearestInterval(Graph.NODE_INTERVAL), 0.0f, position.z.RoundToNearestInterval(Graph.NODE_INTERVAL));
                FloorScript.Instance.Graph.RemoveNode(position);
            }
        }
    }
}
