/*
 * A grid point that holds its position, the edges it shares with neighbours, whether it can be
 * walked, and search fields that Graph resets before each search. Equality compares only x and z.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Node : IEquatable<Node>
{
    public Vector3 Position { get; set; }
    public Node BackNode { get; set; }
    public List<Edge> Neighbors { get; set; } = new List<Edge>();
    public bool HasBeenAddedToQueue { get; set; }
    public bool Traversable { get; set; } = true;
    public float DistanceToStart { get; set; } = float.MaxValue;
    public GameObject Fire { get; set; }

    public Node(Vector3 position)
    {
        Position = position;
    }

    public void AddNeighbor(Node node)
    {
        // Skips a pair the other node already linked, so building the grid from both sides leaves
        // one edge per pair.
        bool containsNode = Neighbors.Any(t => t.first == node || t.second == node);
        if (!containsNode)
        {
            Edge sharedEdge = new Edge(this, node);
            Neighbors.Add(sharedEdge);
            node.AddNeighbor(sharedEdge);
        }
    }

    public void AddNeighbor(Edge edge)
    {
        Neighbors.Add(edge);
    }

    public bool Equals(Node other)
    {
        return this.Position.x == other.Position.x && this.Position.z == other.Position.z;
    }

    public bool Equals(GameObject obj)
    {
        return this.Fire == obj;
    }
}
