/*
 * Publishes the floor's navigation Graph through a static Instance; the graph is built in Awake
 * from the floor's position and world scale. Pressing G draws crosses at the traversable nodes.
 */
using UnityEngine;

public class FloorScript : MonoBehaviour
{
    public static FloorScript Instance { get; set; }
    public Graph Graph { get; set; }

    private void Awake()
    {
        Instance = this;
        Graph = new Graph(transform.position, transform.lossyScale);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.G))
        {
            Instance.Graph.DrawCrossesAtTraversableNodes();
        }
    }
}
