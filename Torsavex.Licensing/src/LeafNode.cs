/// <summary>
/// Adds no members of its own; the constructor passes the index and container unchanged to
/// TreeNode.
/// </summary>
internal sealed class LeafNode : TreeNode
{
    public LeafNode(int index, NodeContainer container) : base(index, container)
    {
    }
}
