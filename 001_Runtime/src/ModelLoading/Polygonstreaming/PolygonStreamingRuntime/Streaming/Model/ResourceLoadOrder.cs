/*
 * Plans level-of-detail swaps by walking two trees of the same model in lockstep: the one
 * currently shown and a proposed one. A SwapCandidate is recorded wherever a leaf becomes a
 * branch, a branch becomes a leaf, or a leaf changes level. Each candidate lists the node levels
 * it removes and adds, with the net triangle change, the mean viewer distance and the bytes to
 * load. PickBestCandidate then picks one candidate by either of two criteria, skipping any whose
 * removed nodes are still referenced.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModelLoading
{
    /// <summary>
    /// Identifies one level of one node by object identity plus level index. The hash combines the
    /// same two values, so keys that compare equal also hash alike.
    /// </summary>
    internal struct NodeKey : IEquatable<NodeKey>
    {
        public ModelNode Group;
        public int Index;
        public NodeKey(ModelNode node = null, int key = -1)
        {
            this.Group = node;
            this.Index = key;
        }

        public bool Equals(NodeKey other)
        {
            return ReferenceEquals(Group, other.Group) && this.Index == other.Index;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is NodeKey))
            {
                return false;
            }
            return Equals((NodeKey)obj);
        }

        public override int GetHashCode()
        {
            return (Group, Index).GetHashCode();
        }

        public static bool operator ==(NodeKey left, NodeKey right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(NodeKey left, NodeKey right)
        {
            return !left.Equals(right);
        }
    }

    /// <summary>
    /// Wraps a ModelNode with a level index for planning. Index -1 marks a level that was never
    /// set.
    /// </summary>
    internal class TreeNode
    {
        public ModelNode Group;
        public TreeNode Parent;
        public List<TreeNode> Children;
        public int Index = -1;
        public bool IsLeaf()
        {
            return Children == null || Children.Count == 0;
        }
        public bool HasChildren()
        {
            return Children != null && Children.Count > 0;
        }
        /// <summary>
        /// Creates the children list on first use. The child's index is its current level unless
        /// lod is given, which overrides it.
        /// </summary>
        public TreeNode AddChild(ModelNode child, int? lod = null)
        {
            if (Children == null)
            {
                Children = new List<TreeNode>();
            }
            var childWrapper = new TreeNode();
            childWrapper.Parent = this;
            childWrapper.Group = child;
            childWrapper.Index = child.GetCurrentLevel();
            if (lod != null)
            {
                childWrapper.Index = lod.Value;
            }
            Children.Add(childWrapper);
            return childWrapper;
        }
    }

    internal static class SwapPlanner
    {
        public struct SwapCandidate
        {
            public List<NodeKey> Sources;
            public List<NodeKey> Targets;
            public SwapKind Kind;
            public int IndexCost;
            public double AverageCost;
            public long ByteCost;
            /// <summary>
            /// IndexCost is the target face counts minus the source face counts; for example, one
            /// 1000-face source split into four 400-face targets gives 600. AverageCost is the mean
            /// viewer distance over all sources and targets. For candidates built by PlanSwaps the
            /// divisor is never zero, since each side holds at least one leaf.
            /// </summary>
            public void ComputeCost()
            {
                IndexCost = 0;
                AverageCost = 0;
                foreach (var rk in Sources)
                {
                    IndexCost -= rk.Group.GetLevelFaceCount(rk.Index);
                    AverageCost += rk.Group.GetDistanceFromViewer();
                }
                foreach (var rk in Targets)
                {
                    IndexCost += rk.Group.GetLevelFaceCount(rk.Index);
                    AverageCost += rk.Group.GetDistanceFromViewer();
                }
                AverageCost /= Sources.Count + Targets.Count;
            }

            /// <summary>
            /// Only targets are summed, since they are what must be loaded; sources add nothing.
            /// </summary>
            public void ComputeBytes()
            {
                this.ByteCost = 0;
                foreach (var rk in Targets)
                {
                    this.ByteCost += rk.Group.GetLevelByteSize(rk.Index);
                }
            }

            public enum SwapKind
            {
                LeafToBranch = 0,
                BranchToLeaf = 1,
                LeafToLeaf = 2,
            }
        }
        /// <summary>
        /// True if any source node is still referenced. PickBestCandidate skips such candidates.
        /// </summary>
        static public bool HasAnyFlagged(SwapCandidate n)
        {
            foreach (var rk in n.Sources)
            {
                if (rk.Group.IsReferenced())
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// With pickMaxArea true it returns the candidate with the lowest IndexCost, otherwise the
        /// one with the lowest AverageCost. Ties keep the earliest, and null comes back when the
        /// list is empty or every candidate is skipped. Example: IndexCosts 600, -300 and 200 with
        /// pickMaxArea true pick -300.
        /// </summary>
        static public SwapCandidate? PickBestCandidate(List<SwapCandidate> losses, bool pickMaxArea)
        {
            // smallest or biggest, depending on pickMaxArea
            int globalExtremePoint = pickMaxArea ? int.MaxValue : int.MinValue;

            double globalExtremeTriangles = double.MaxValue;

            SwapCandidate? result = null;
            foreach (var l in losses)
            {
                if (pickMaxArea)
                {
                    if (l.IndexCost < globalExtremePoint && HasAnyFlagged(l) == false)
                    {
                        result = l;
                        globalExtremePoint = l.IndexCost;
                    }
                }
                else
                {
                    if (l.AverageCost < globalExtremeTriangles && HasAnyFlagged(l) == false)
                    {
                        result = l;
                        globalExtremeTriangles = l.AverageCost;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Collects the leaves under a node in depth-first order as group and index pairs. A leaf
        /// passed in yields just itself.
        /// </summary>
        private static List<NodeKey> Flatten(TreeNode treeNode)
        {
            List<NodeKey> flatList = new List<NodeKey>();
            Flatten(treeNode, flatList);
            return flatList;
        }

        private static void Flatten(TreeNode treeNode, List<NodeKey> flatList)
        {
            if (treeNode.IsLeaf())
            {
                flatList.Add(new NodeKey(treeNode.Group, treeNode.Index));
                return;
            }
            if (treeNode.HasChildren())
            {
                foreach (TreeNode child in treeNode.Children)
                {
                    Flatten(child, flatList);
                }
            }
        }

        /// <summary>
        /// Children are paired by position, so at every branch both trees share, newNode needs at
        /// least as many children as existingNode. Two leaves with the same index produce no
        /// candidate.
        /// </summary>
        public static void PlanSwaps(TreeNode existingNode, TreeNode newNode, List<SwapCandidate> losses)
        {
            if (existingNode.IsLeaf() && newNode.HasChildren())
            {
                SwapCandidate loss = new SwapCandidate();
                loss.Sources = new List<NodeKey>() { new NodeKey(existingNode.Group, existingNode.Index) };
                loss.Targets = Flatten(newNode);
                loss.Kind = SwapCandidate.SwapKind.LeafToBranch;
                loss.ComputeCost();
                loss.ComputeBytes();
                losses.Add(loss);
                return;
            }

            if (existingNode.HasChildren() && newNode.IsLeaf())
            {
                SwapCandidate loss = new SwapCandidate();
                loss.Sources = Flatten(existingNode);
                loss.Targets = new List<NodeKey>() { new NodeKey(newNode.Group, newNode.Index) };
                loss.Kind = SwapCandidate.SwapKind.BranchToLeaf;
                loss.ComputeCost();
                loss.ComputeBytes();
                losses.Add(loss);
                return;
            }

            if (existingNode.IsLeaf() && newNode.IsLeaf() && existingNode.Index != newNode.Index)
            {
                SwapCandidate loss = new SwapCandidate();
                loss.Sources = new List<NodeKey>() { new NodeKey(existingNode.Group, existingNode.Index) };
                loss.Targets = new List<NodeKey>() { new NodeKey(newNode.Group, newNode.Index) };
                loss.Kind = SwapCandidate.SwapKind.LeafToLeaf;
                loss.ComputeCost();
                loss.ComputeBytes();
                losses.Add(loss);
                return;
            }

            if (existingNode.HasChildren() && newNode.HasChildren())
            {
                for (int i = 0; i < existingNode.Children.Count; ++i)
                {
                    PlanSwaps(existingNode.Children[i], newNode.Children[i], losses);
                }
            }
        }
    }
}
