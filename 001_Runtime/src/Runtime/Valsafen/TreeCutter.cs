/*
 * Chooses a level of detail for each node of model trees against a triangle count. Simplify uses
 * ProcessNode to descend from each root until it finds nodes that have faces at some level, maps
 * them to TreeNodes at their highest non-empty level and queues them by ComputeWeight. It then
 * repeatedly takes the lowest-weight entry and either moves it to the next lower non-empty level
 * or, when none remains, adds its children as queued TreeNodes, keeping a running triangle total.
 * BuildNode and BuildTree build trees without the queue: one to a fixed depth, the other from the
 * levels currently in use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UnityEngine;

namespace ModelLoading
{
    [SuppressMessage("ReSharper", "MergeIntoPattern")]
    [SuppressMessage("ReSharper", "UseNegatedPatternInIsExpression")]
    internal static class Simplifier
    {
        /// <summary>
        /// RHO is the quality factor when QualityPriority is 0; otherwise ALPHA is divided by
        /// QualityPriority.
        /// </summary>
        private const double RHO = 0.01;
        private const double ALPHA = 2;

        /// <summary>
        /// Adds children of the node's model down to k levels, each at the lower of maxLod and the
        /// child's last level index; for example, k = 2 maps children and grandchildren, and k
        /// &lt;= 0 adds nothing.
        /// </summary>
        private static void CutNode(TreeNode node, int k, int maxLod)
        {
            if (k <= 0)
            {
                return;
            }
            foreach (var child in node.Group.Children)
            {
                CutNode(node.AddChild(child, Math.Min(maxLod, child.LevelCount - 1)), k - 1, maxLod);
            }
        }

        public static List<TreeNode> BuildNodes(List<ModelNode> scenes, int k, int maxLod)
        {
            var cutScenes = new List<TreeNode>();
            foreach(var scene in scenes)
            {
                cutScenes.Add(BuildNode(scene, k, maxLod));
            }
            return cutScenes;
        }

        public static TreeNode BuildNode(ModelNode root, int k, int maxLod)
        {
            var node = new TreeNode{Group = root};
            CutNode(node, k, maxLod);
            return node;
        }

        /// <summary>
        /// Weight is face density times quality factor times distance raised to factor; for
        /// example, 1000 faces over area 10 gives 100, QualityPriority 4 gives 2 / 4 = 0.5, so
        /// quality is 50, and distance 3 with factor 2 gives 9, for a weight of 450.
        /// </summary>
        public static double ComputeWeight(ModelNode rootScene, int lod, bool pbr, double factor)
        {
            double faceDensity = rootScene.GetLevelFaceCount(lod) / rootScene.SurfaceArea;
            double qualityFactor = rootScene.Model.QualityPriority == 0 ? RHO : ALPHA / rootScene.Model.QualityPriority; 
            double quality = faceDensity * qualityFactor;
            double value = rootScene.GetDistanceWithMargin(pbr, true, 0);
            value = Math.Pow(value, factor);
            return quality * value;
        }

        /// <summary>
        /// Compared with triangleBudget in Simplify: budgets above 1 turn off the cutoff on
        /// weights.
        /// </summary>
        private static float Threshold = 1f;
        /// <summary>
        /// MaxSteps caps the running triangle total, ErrorThreshold picks between the two budgets,
        /// which serve as ComputeWeight exponents, and CutoffError is the weight at which entries
        /// get dropped.
        /// </summary>
        public struct SimplifySettings
        {
            public int MaxSteps;
            public double ErrorThreshold;
            public double HighErrorBudget;
            public double CutoffError;
            public bool IncludeBorders;
            public double LowErrorBudget;
        }

        /// <summary>
        /// Walks down from lod - 1 to the first level that has faces; for example, lod 3 with
        /// levels 2 and 1 empty returns 0, and lod 0 returns -1 at once.
        /// </summary>
        private static int MaxLod(ModelNode node, int lod)
        {
            var bestLod = Math.Max(lod - 1, -1);
            while (bestLod >= 0)
            {
                if (node.GetLevelFaceCount(bestLod) > 0)
                {
                    return bestLod;
                }
                bestLod--;
            }
            return bestLod;
        }
        /// <summary>
        /// Highest level index with faces, or -1 if no level has any.
        /// </summary>
        private static int MaxLod(ModelNode node)
        {
            var lod = node.GetLastLevelIndex();
            while (lod >= 0)
            {
                if (node.GetLevelFaceCount(lod) > 0)
                {
                    break;
                }
                lod--;
            }
            return lod;
        }
        /// <summary>
        /// Starts at the highest non-empty level and steps to lower non-empty levels while the
        /// weight stays at or below priority; it stops at level 0 or when no lower non-empty level
        /// is left.
        /// </summary>
        private static int MaxLod(ModelNode node, double priority, bool pbr, double factor)
        {
            var currentLod = MaxLod(node);
            double currentPriority = ComputeWeight(node, currentLod, pbr, factor);
            while (currentPriority <= priority && currentLod > 0)
            {
                var newLod = MaxLod(node, currentLod);
                if (newLod >= 0)
                {
                    currentLod = newLod;
                    currentPriority = ComputeWeight(node, currentLod, pbr, factor);
                }
                else
                {
                    break;
                }
            }

            return currentLod;
        }
        /// <summary>
        /// Children without any faces get a TreeNode with no level and are searched further. Each
        /// other child is queued at its highest non-empty level using the HighErrorBudget exponent,
        /// its faces are added to triangles, and its distance may lower lowPriority.
        /// </summary>
        private static void ProcessNode(PriorityQueue<TreeNode> queue, TreeNode parent, ModelNode scene, SimplifySettings config, ref double lowPriority, ref int triangles)
        {
            foreach (var child in scene.Children)
            {
                var lod = MaxLod(child);
                if (lod >= 0)
                {
                    var childPriority = child.GetDistanceWithMargin(config.IncludeBorders, false, 0);
                    if (childPriority < lowPriority)
                    {
                        lowPriority = childPriority;
                    }
                    var mappedChild = parent.AddChild(child, lod);
                    queue.Enqueue(mappedChild, (float)ComputeWeight(child, lod, config.IncludeBorders, config.HighErrorBudget));
                    triangles += child.GetLevelFaceCount(lod);
                } else
                {
                    var mappedChild = parent.AddChild(child, null);
                    ProcessNode(queue, mappedChild, child, config, ref lowPriority, ref triangles);
                }
            }
        }
        public static List<TreeNode> Simplify(List<ModelNode> roots, float triangleBudget, SimplifySettings config)
        {
            List<TreeNode> mappedRoots = new List<TreeNode>();
            PriorityQueue<TreeNode> queue = new PriorityQueue<TreeNode>();
            int triangles = 0;

            double lowPriority = double.MaxValue;

            foreach (var root in roots)
            {
                var mappedRoot = new TreeNode();
                mappedRoot.Group = root;
                mappedRoots.Add(mappedRoot);
                ProcessNode(queue, mappedRoot, root, config, ref lowPriority, ref triangles);
            }

            // Entries queued from here on use LowErrorBudget as the exponent only when some
            // child's distance fell below ErrorThreshold; lowPriority stays at double.MaxValue if
            // no child had faces.
            var distanceWalkPriority = lowPriority < config.ErrorThreshold ? config.LowErrorBudget : config.HighErrorBudget;

            // A zero bound disables skipping, which happens when the budget exceeds Threshold or
            // when some distance is below ErrorThreshold; otherwise entries weighing CutoffError
            // or more are dropped.
            var priorityBoundSimplification = triangleBudget > Threshold
                ? 0
                : lowPriority < config.ErrorThreshold
                    ? 0
                    : config.CutoffError;

            // The loop ends when the queue empties or the running triangle total reaches MaxSteps.
            while (queue.Count() > 0 && triangles < config.MaxSteps)
            {
                float priority = queue.MinPriority();
                TreeNode highestPriorityObject = queue.DequeueMin();

                // A skipped entry is not re-queued, so its node keeps its current level.
                if (priorityBoundSimplification > 0 && priority >= priorityBoundSimplification)
                {
                    continue;
                }

                int bestLod = MaxLod(highestPriorityObject.Group, highestPriorityObject.Index);

                if (bestLod != -1)
                {
                    int originalTriangles = highestPriorityObject.Group.GetLevelFaceCount(highestPriorityObject.Index);
                    int newTriangles = highestPriorityObject.Group.GetLevelFaceCount(bestLod);
                    int delta = (newTriangles - originalTriangles);
                    triangles += delta;

                    highestPriorityObject.Index = bestLod;
                    queue.Enqueue(highestPriorityObject,
                        (float) ComputeWeight(highestPriorityObject.Group, 
                            highestPriorityObject.Index,
                            config.IncludeBorders, distanceWalkPriority));

                }
                else
                {
                    // With no lower level left, the node's children are added at levels chosen
                    // against this entry's weight, and the node's own faces are swapped for the
                    // children's in the total.
                    if (highestPriorityObject.Group.Children.Length > 0)
                    {
                        int childNodeTriangles = highestPriorityObject.Group.GetLevelFaceCount(highestPriorityObject.Index);
                        int childTriangles = 0;
                        foreach (var child in highestPriorityObject.Group.Children)
                        {
                            var childLod = MaxLod(child, priority, config.IncludeBorders,
                                distanceWalkPriority);
                            var newNode = highestPriorityObject.AddChild(child, childLod);
                            childTriangles += child.GetLevelFaceCount(childLod);
                            queue.Enqueue(newNode, (float)ComputeWeight(child, 
                                childLod, 
                                config.IncludeBorders,
                                distanceWalkPriority));
                        }

                        var delta = childTriangles - childNodeTriangles;
                        triangles += delta;
                    }
                }
            }

            return mappedRoots;
        }

        [SuppressMessage("ReSharper", "PossiblyMistakenUseOfParamsMethod")]
        public static (TreeNode, int) BuildTree(ModelNode node)
        {
            var root = new TreeNode();
            root.Group = node;
            var triangles = 0;
            AccumulateTree(node, root, ref triangles);
            return (root, triangles);
        }


        /// <summary>
        /// Stops at the first node that has a render object, recording its current level and adding
        /// its faces; nodes above it get a fresh child list and children added with -1.
        /// </summary>
        public static void AccumulateTree(ModelNode node, TreeNode parent, ref int triangles)
        {
            if (node.HasRenderObject())
            {
                parent.Index = node.GetCurrentLevel();
                triangles += node.GetLevelFaceCount(node.GetCurrentLevel());
                return;
            }

            parent.Children = new List<TreeNode>(node.Children.Length);
            foreach (var child in node.Children)
            {
                var childNode = parent.AddChild(child, -1);
                AccumulateTree(child, childNode, ref triangles);
            }
        }
    }
}
