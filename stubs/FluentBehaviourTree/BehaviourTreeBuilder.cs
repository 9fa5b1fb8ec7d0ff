// Stand-in for Fluent-Behaviour-Tree (third-party, not served by any registry): the builder, TimeData and the nodes it builds.
using System;
using System.Collections.Generic;

namespace FluentBehaviourTree
{
    public struct TimeData
    {
        public float deltaTime;

        public TimeData(float deltaTime)
        {
            this.deltaTime = deltaTime;
        }
    }

    // Runs its function.
    public class ActionNode : IBehaviourTreeNode
    {
        readonly Func<TimeData, BehaviourTreeStatus> _fn;

        public ActionNode(Func<TimeData, BehaviourTreeStatus> fn)
        {
            _fn = fn;
        }

        public BehaviourTreeStatus Tick(TimeData time)
        {
            return _fn(time);
        }
    }

    // Ticks its children in order, from the first on every tick, until one does not succeed.
    public class SequenceNode : IParentBehaviourTreeNode
    {
        readonly List<IBehaviourTreeNode> _children = new List<IBehaviourTreeNode>();

        public void AddChild(IBehaviourTreeNode child)
        {
            _children.Add(child);
        }

        public BehaviourTreeStatus Tick(TimeData time)
        {
            foreach (var child in _children)
            {
                var status = child.Tick(time);
                if (status != BehaviourTreeStatus.Success)
                {
                    return status;
                }
            }
            return BehaviourTreeStatus.Success;
        }
    }

    public class BehaviourTreeBuilder
    {
        readonly Stack<IParentBehaviourTreeNode> _parents = new Stack<IParentBehaviourTreeNode>();
        IBehaviourTreeNode _last;

        public BehaviourTreeBuilder Do(string name, Func<TimeData, BehaviourTreeStatus> fn)
        {
            if (_parents.Count == 0)
            {
                // This stub throws InvalidOperationException here and in Build, where the real
                // builder throws ApplicationException.
                throw new InvalidOperationException("Do '" + name + "' needs a parent node");
            }
            _parents.Peek().AddChild(new ActionNode(fn));
            return this;
        }

        public BehaviourTreeBuilder Sequence(string name)
        {
            var node = new SequenceNode();
            if (_parents.Count > 0)
            {
                _parents.Peek().AddChild(node);
            }
            _parents.Push(node);
            return this;
        }

        public BehaviourTreeBuilder End()
        {
            _last = _parents.Pop();
            return this;
        }

        public IBehaviourTreeNode Build()
        {
            if (_last == null)
            {
                throw new InvalidOperationException("no node was ended");
            }
            return _last;
        }
    }
}
