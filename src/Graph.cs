using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Nodes are keyed by exact Vector3 position on a grid of NODE_INTERVAL steps, with y always 0, so
/// every lookup must round x and z to that interval first.
/// </summary>
public class Graph
{
    public const float NODE_INTERVAL = 0.5f;

    public Vector3 Center { get; set; }
    public Vector3 Size { get; set; }
    /// <summary>
    /// Node fields BackNode, HasBeenAddedToQueue and DistanceToStart are shared scratch state for
    /// every search, so two searches on one graph cannot run at the same time.
    /// </summary>
    public Dictionary<Vector3, Node> Nodes = new Dictionary<Vector3, Node>();

    public Graph(Vector3 center, Vector3 size)
    {
        Center = center;
        Size = size;
        // This tests that our center and size align for the nodes we're adding. Because node indexes are
        // what we're using rather than positions, they *must* align exactly and evenly.
        if ((center.x - size.x / 2) % NODE_INTERVAL != 0 || (center.z - size.z / 2) % NODE_INTERVAL != 0)
        {
            throw new Exception("Center and size aren't valid parameters. Talk to Dana.");
        }

        // This loop creates all our nodes. All nodes start traversable.
        for (float x = center.x - size.x / 2; x <= center.x + size.x / 2; x += NODE_INTERVAL)
        {
            for (float z = center.z - size.z / 2; z <= center.z + size.z / 2; z += NODE_INTERVAL)
            {
                Vector3 position = new Vector3(x, 0, z);
                Nodes.Add(position, new Node(position));
            }
        }

        // This loop adds all the neighbors to each node. The nodes form a graph where each node has up to 8 potential neighbors.
        for (float x = center.x - size.x / 2; x <= center.x + size.x / 2; x += NODE_INTERVAL)
        {
            for (float z = center.z - size.z / 2; z <= center.z + size.z / 2; z += NODE_INTERVAL)
            {
                // A missing key throws, and the empty catch turns that into "no neighbor" at the
                // grid edge. A 3x3 grid therefore gives a corner node 3 edges and the centre node
                // 8.
                try { Nodes[new Vector3(x, 0, z)].AddNeighbor(Nodes[new Vector3(x, 0, z + NODE_INTERVAL)]); } catch { }
                try { Nodes[new Vector3(x, 0, z)].AddNeighbor(Nodes[new Vector3(x, 0, z - NODE_INTERVAL)]); } catch { }
                try { Nodes[new Vector3(x, 0, z)].AddNeighbor(Nodes[new Vector3(x + NODE_INTERVAL, 0, z)]); } catch { }
                try { Nodes[new Vector3(x, 0, z)].AddNeighbor(Nodes[new Vector3(x - NODE_INTERVAL, 0, z)]); } catch { }
                try { Nodes[new Vector3(x, 0, z)].AddNeighbor(Nodes[new Vector3(x + NODE_INTERVAL, 0, z + NODE_INTERVAL)]); } catch { }
                try { Nodes[new Vector3(x, 0, z)].AddNeighbor(Nodes[new Vector3(x - NODE_INTERVAL, 0, z + NODE_INTERVAL)]); } catch { }
                try { Nodes[new Vector3(x, 0, z)].AddNeighbor(Nodes[new Vector3(x + NODE_INTERVAL, 0, z - NODE_INTERVAL)]); } catch { }
                try { Nodes[new Vector3(x, 0, z)].AddNeighbor(Nodes[new Vector3(x - NODE_INTERVAL, 0, z - NODE_INTERVAL)]); } catch { }
            }
        }
    }

    public void DrawCrossesAtTraversableNodes()
    {
        foreach (Node node in Nodes.Values.Where(t => t.Traversable))
        {
            Utilities.DrawCross(node.Position, 0.15f, Color.white, 9999);
        }
    }

    /// <summary>
    /// Returns either a random node near the "origin" node, or null if no valid node could be found.
    /// </summary>
    public Node GetNodeForSpawningFire(Vector3 origin)
    {
        // This is possibly the node that the fire will originate from.
        Node primaryNode = GetTraversableGridLocationClosestTo(origin, traversibleShortCircuit: true);
        if (primaryNode == null)
        {
            return null;
        }

        // Pick a random position using the primary node that we found.
        Vector3 randomPosition = new Vector3(primaryNode.Position.x + UnityEngine.Random.Range(-2, 3), 0f, primaryNode.Position.z + UnityEngine.Random.Range(-2, 3));
        // Offsets outside the grid fall back to the closest existing node; a blocked node gives null.
        Node node = GetTraversableGridLocationClosestTo(randomPosition, traversibleShortCircuit: true);
        return node.Traversable ? node : null;
    }

    /// <summary>
    /// Nodes are never deleted; they are only marked non-traversable, so neighbor lists and
    /// dictionary keys stay intact. Positions with no node are ignored.
    /// </summary>
    public void RemoveNode(Vector3 position)
    {
        Node node;
        try
        {
            node = Nodes[position];
        }
        catch (KeyNotFoundException)
        {
            return;
        }

        node.Traversable = false;
    }

    /// <summary>
    /// Every node in the axis-aligned rectangle spanned by the two snapped corners is blocked, not
    /// only the nodes on the diagonal between them.
    /// </summary>
    public void RemoveNodesInLine(Vector3 start, Vector3 end)
    {
        start = GetTraversableGridLocationClosestTo(start, traversibleShortCircuit: true).Position;
        end = GetTraversableGridLocationClosestTo(end, traversibleShortCircuit: true).Position;

        float originX = Mathf.Min(start.x, end.x);
        float originZ = Mathf.Min(start.z, end.z);

        float endX = Mathf.Max(start.x, end.x);
        float endZ = Mathf.Max(start.z, end.z);

        for (float x = originX; x <= endX; x += NODE_INTERVAL)
        {
            for (float z = originZ; z <= endZ; z += NODE_INTERVAL)
            {
                RemoveNode(new Vector3(x, 0, z));
            }
        }
    }

    public List<Vector3> GetPath(Vector3 start, Vector3 end) => AStar(start, end);

    public List<Vector3> GetPathToGameObject(Vector3 start, GameObject target) => AStar(start, target.transform.position);

    /// <summary>
    /// Wow! Needless to say, this is very slow! Grr...
    /// </summary>
    private List<Vector3> AStar(Vector3 start, Vector3 end)
    {
        // Relaxes the edge curNode to neighbor, returning true only when the route through curNode
        // is strictly shorter, so equal-cost routes keep their first BackNode.
        bool UpdateBackNodeIfNecessary(Node curNode, Node neighbor)
        {
            if (neighbor.DistanceToStart > curNode.DistanceToStart + curNode.DistanceTo(neighbor))
            {
                neighbor.BackNode = curNode;
                neighbor.DistanceToStart = curNode.DistanceToStart + curNode.DistanceTo(neighbor);
                return true;
            }
            else
            {
                return false;
            }
        }

        // Clears scratch state from any earlier search. The GetTraversableGridLocationClosestTo
        // calls below reset it again, so this must stay before the searches themselves start.
        foreach (KeyValuePair<Vector3, Node> kvp in this.Nodes)
        {
            kvp.Value.BackNode = null;
            kvp.Value.HasBeenAddedToQueue = false;
            kvp.Value.DistanceToStart = float.MaxValue;
        }

        // These calls may return null when no traversable node is reachable, and the DistanceTo
        // call below would then throw.
        Node startNode = GetTraversableGridLocationClosestTo(start);
        Node endNode = GetTraversableGridLocationClosestTo(end);

        PriorityQueue<float, Node> frontier = new PriorityQueue<float, Node>();
        // The priority is f = g + h, with the straight-line distance to the end as h. For the
        // start node g is 0, so f is just h.
        frontier.Enqueue(startNode.DistanceTo(endNode), startNode);
        startNode.DistanceToStart = 0;
        startNode.HasBeenAddedToQueue = true;
        while (frontier.Count > 0)
        {
            Node curNode = frontier.Dequeue();

            // Node equality compares only x and z, which matches the y = 0 keys.
            if (curNode.Equals(endNode))
            {
                List<Vector3> positions = new List<Vector3>();
                // The start node is the only node on the path with no BackNode, so the walk stops
                // there and the list is reversed into start-to-end order.
                while (curNode.BackNode != null)
                {
                    positions.Add(curNode.Position);
                    curNode = curNode.BackNode;
                    Utilities.DrawCross(curNode.Position, 0.25f, Color.blue, 5f);
                }

                positions.Add(curNode.Position);
                positions.Reverse();
                return positions;
            }

            // This loop gets us our node children.
            foreach (Node neighbor in curNode.Neighbors.Select(t => t.GetNeighbor(curNode)).Where(t => t.Traversable))
            {
                if (!neighbor.HasBeenAddedToQueue)
                {
                    frontier.Enqueue(curNode.DistanceToStart + curNode.DistanceTo(neighbor) + neighbor.DistanceTo(endNode), neighbor);
                    neighbor.BackNode = curNode;
                    neighbor.HasBeenAddedToQueue = true;
                    neighbor.DistanceToStart = curNode.DistanceToStart + curNode.DistanceTo(neighbor);
                }
                else if (UpdateBackNodeIfNecessary(curNode, neighbor))
                {
                    // UpdatePriority does a linear scan of the heap and gives no result when the
                    // neighbor has already been dequeued, leaving only its BackNode and distance
                    // changed.
                    frontier.UpdatePriority(neighbor, curNode.DistanceToStart + curNode.DistanceTo(neighbor) + neighbor.DistanceTo(endNode));
                }
            }
        }

        // When the end cannot be reached, the result is a one-element path that holds the start
        // position.
        return new List<Vector3> { startNode.Position };
    }

    /// <summary>
    /// Gets the closest node that is traversible to the target.
    /// Set traversibleShortCircuit to return the first closest traversable node, i.e. don't search for a node that is directly closest to target.
    /// </summary>
    /// <param name="target">The target location.</param>
    /// <param name="traversibleShortCircuit">Set this to true to just return the first found traversable node.
    /// For instance, if you click on a node that is not traversable, you'll get the node back closest to the node you clicked on.
    /// With this value set to false, you'll get the position you clicked on back if it's traversable.</param>
    public Node GetTraversableGridLocationClosestTo(Vector3 target, bool traversibleShortCircuit = false)
    {
        // I need to unset these values just in case somebody runs it from a previous search.
        foreach (KeyValuePair<Vector3, Node> kvp in this.Nodes)
        {
            kvp.Value.BackNode = null;
            kvp.Value.HasBeenAddedToQueue = false;
            kvp.Value.DistanceToStart = float.MaxValue;
        }

        // y stays 0 to match the dictionary keys, whatever the height of the target.
        Vector3 result = Vector3.zero;
        result.x = target.x.RoundToNearestInterval(NODE_INTERVAL);
        result.z = target.z.RoundToNearestInterval(NODE_INTERVAL);

        // First, we're going to get our closest node that contains the target.
        // We're using our dictionary keys because I've already predeclared with my loop that every .5 value should be a valid node.
        // So if I can just round my vector, I can get my node from my dictionary in O(1) time.
        if (!Nodes.ContainsKey(result))
        {
            // Sorting every node costs O(n log n) and happens only for targets off the grid. The
            // nearest node may be blocked.
            var closestKvp = Nodes.OrderBy(t => result.DistanceTo(t.Value.Position)).First();
            result = closestKvp.Value.Position;
        }

        if (traversibleShortCircuit)
        {
            return Nodes[result];
        }

        // Now, if this node is traversable, then it's returned to the user! :)
        // If it is not traversable, we need to search outwards for one.
        // Note that this search can still fail and return null. This happens if no traversable node can be reached.
        else if (Nodes[result].Traversable)
        {
            return Nodes[result];
        }
        else
        {
            PriorityQueue<float, Node> frontier = new PriorityQueue<float, Node>();
            // This is a best-first flood outward from the blocked node, prioritised by single-edge
            // length only, not by distance from the target. Orthogonal steps (0.5) come before
            // diagonals (about 0.707), but the result is not always the nearest traversable node.
            frontier.Enqueue(0, Nodes[result]);
            Nodes[result].HasBeenAddedToQueue = true;
            while (frontier.Count > 0)
            {
                Node curNode = frontier.Dequeue();
                if (curNode.Traversable)
                {
                    return curNode;
                }

                // This loop gets us our node children.
                foreach (Node neighbor in curNode.Neighbors.Select(t => t.GetNeighbor(curNode)))
                {
                    if (!neighbor.HasBeenAddedToQueue)
                    {
                        frontier.Enqueue(curNode.DistanceTo(neighbor), neighbor);
                        neighbor.HasBeenAddedToQueue = true;
                    }
                }
            }

            return null;
        }
    }
}
