/// <summary>
/// One link shared by two nodes; GetNeighbor returns whichever endpoint isn't the given node.
/// </summary>
public class Edge
{
    public Node first;
    public Node second;

    public Edge(Node first, Node second)
    {
        this.first = first;
        this.second = second;
    }

    public Node GetNeighbor(Node node)
    {
        return node.Equals(first) ? second : first;
    }
}
