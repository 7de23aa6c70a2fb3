/*
 * Empty node type whose only behaviour is the inherited lazy singleton Instance.
 */
namespace Tree.Nodes
{
    public class EntranceBadMechanicNode : AbstractTreeNode<EntranceBadMechanicNode>
    {
    }
}
