/*
 * Defines behaviour-tree tick results and node contracts: a node reports Success, Failure or
 * Running on each tick, and parent nodes accept children.
 */
namespace FluentBehaviourTree
{
    public enum BehaviourTreeStatus
    {
        Success,
        Failure,
        Running,
    }

    public interface IBehaviourTreeNode
    {
        BehaviourTreeStatus Tick(TimeData time);
    }

    public interface IParentBehaviourTreeNode : IBehaviourTreeNode
    {
        void AddChild(IBehaviourTreeNode child);
    }
}
