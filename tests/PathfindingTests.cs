/*
 * Tests grid pathfinding: a wall is cut into a floor, then routing around it, the one-point result
 * for an unreachable end, nearest-traversable lookup, neighbour counts, interval rounding and
 * priority updates in a queue are checked. Each WalledGraph call builds a new graph, so one test's
 * removals don't carry into another.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PathfindingTests
{
    // A 10 by 10 floor with a wall along x = 0 from z = -3 to z = 5, open below z = -3.
    private static Graph WalledGraph()
    {
        var graph = new Graph(Vector3.zero, new Vector3(10, 1, 10));
        graph.RemoveNodesInLine(new Vector3(0, 0, -3), new Vector3(0, 0, 5));
        return graph;
    }

    [Fact]
    public void PathGoesAroundTheWallFromStartToEnd()
    {
        Graph graph = WalledGraph();
        var start = new Vector3(-2, 0, 2);
        var end = new Vector3(2, 0, 2);

        var path = graph.GetPath(start, end);

        Assert.Equal(start, path.First());
        Assert.Equal(end, path.Last());
        Assert.All(path, p => Assert.True(graph.Nodes[p].Traversable));
        // A point below z = -3 shows the path went around the wall's open end.
        Assert.Contains(path, p => p.z < -3);
    }

    [Fact]
    public void UnreachableEndGivesOnlyTheStart()
    {
        Graph graph = WalledGraph();
        // Extending the wall down to z = -5 cuts off every route to the end.
        graph.RemoveNodesInLine(new Vector3(0, 0, -5), new Vector3(0, 0, -3));

        var path = graph.GetPath(new Vector3(-2, 0, 2), new Vector3(2, 0, 2));

        Assert.Equal(new[] { new Vector3(-2, 0, 2) }, path);
    }

    [Fact]
    public void ClosestTraversableToARemovedNodeIsItsNeighbour()
    {
        Graph graph = WalledGraph();

        // This point rounds to the removed wall node (0, 0, 1), so the result must be a
        // traversable node 0.5 away from it.
        Node node = graph.GetTraversableGridLocationClosestTo(new Vector3(0.1f, 0, 1));

        Assert.True(node.Traversable);
        Assert.Equal(0.5f, node.Position.DistanceTo(new Vector3(0, 0, 1)));
        // With the second argument true the lookup returns a non-traversable node.
        Assert.False(graph.GetTraversableGridLocationClosestTo(new Vector3(0, 0, 1), true).Traversable);
    }

    [Fact]
    public void GridNodesShareOneEdgePerNeighbourAndSnapHalvesUp()
    {
        var graph = new Graph(Vector3.zero, new Vector3(1, 1, 1));

        // A corner node has 3 neighbours and the centre has 8, so diagonals count.
        Assert.Equal(3, graph.Nodes[new Vector3(-0.5f, 0, -0.5f)].Neighbors.Count);
        Assert.Equal(8, graph.Nodes[Vector3.zero].Neighbors.Count);
        // 7.5 lies exactly halfway and snaps up to 10, while -8 is nearer -10 than -5.
        Assert.Equal(10, 7.5f.RoundToNearestInterval(5));
        Assert.Equal(5, 6f.RoundToNearestInterval(5));
        Assert.Equal(-10, (-8f).RoundToNearestInterval(5));
    }

    [Fact]
    public void PriorityQueueDequeuesLowestFirstAfterUpdates()
    {
        var queue = new PriorityQueue<float, string>();
        queue.Enqueue(3, "c");
        queue.Enqueue(1, "a");
        queue.Enqueue(5, "e");
        queue.Enqueue(4, "d");

        // After these updates the order is e (0), c (3), d (4), a (6). Updating the missing key
        // returns false and adds nothing, so the count stays 4.
        Assert.True(queue.UpdatePriority("e", 0));
        Assert.True(queue.UpdatePriority("a", 6));
        Assert.False(queue.UpdatePriority("x", 2));
        Assert.Equal(4, queue.ToList().Count);

        Assert.Equal(new[] { "e", "c", "d", "a" }, Enumerable.Range(0, 4).Select(_ => queue.Dequeue()));
    }
}
