/*
 * Registered models are handed the viewer camera, occlusion setting and quality on Register.
 * Update then visits them round-robin and starts a refinement. A refinement compares the levels
 * each model shows now with the levels the triangle budget picks, and loads and enqueues the one
 * best swap. The refining flag keeps Update from starting a new refinement while one is loading.
 * Destroying the component cancels pending loads through the lifetime token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ModelLoading;
using UnityEngine;
using Valsafen;

/// <summary>
/// Drives the StreamingModels that name it: gives them the viewer camera and their settings, and refines their levels
/// of detail toward the triangle budget, one swap at a time (Simplifier, SwapPlanner).
/// </summary>
public class StreamController : MonoBehaviour
{
    public enum DistanceMode
    {
        BoundingBox,
        Centre
    }

    [Serializable]
    public class InitOptions
    {
        public int TriangleBudget = 150000;
        public float DistanceFactor = 1.1f;
        public float CloseUpDistance = 3f;
        public float CloseUpDistanceFactor = 5f;
        public DistanceMode DistanceTo = DistanceMode.BoundingBox;
        public float MaxDownloadSizeInMB = 4f;
        public float MaximumQuality = 7f;
    }

    [Serializable]
    public class MonobehaviourConfiguration
    {
        public bool occlusionCulling = true;
        public bool timeSlicing = true;
        public int raysPerFrame = 256;
    }

    public Camera viewerCamera;
    public InitOptions streamControllerInitOptions = new InitOptions();
    public MonobehaviourConfiguration streamControllerMonobehaviourConfiguration = new MonobehaviourConfiguration();

    private readonly List<StreamingModel> models = new List<StreamingModel>();
    private readonly CancellationTokenSource lifetime = new CancellationTokenSource();
    private int next;
    /// <summary>
    /// Set for the whole of a refinement, from before its first await until its finally block.
    /// </summary>
    private bool refining;

    internal void Register(StreamingModel streamingModel)
    {
        // With no camera assigned, Camera.main is used.
        streamingModel.Model.ViewerCamera = viewerCamera != null ? viewerCamera : Camera.main;
        streamingModel.Model.UseOcclusionCulling = streamControllerMonobehaviourConfiguration.occlusionCulling;
        streamingModel.Model.Quality = streamControllerInitOptions.MaximumQuality;
        models.Add(streamingModel);
    }

    internal void Unregister(StreamingModel streamingModel)
    {
        models.Remove(streamingModel);
    }

    private void Update()
    {
        if (refining || models.Count == 0)
        {
            return;
        }
        // With time slicing, one model is visited per frame; otherwise each model may be visited
        // once. The loop still stops at the first refinement started, because RefineAsync sets
        // refining before it first awaits.
        int count = streamControllerMonobehaviourConfiguration.timeSlicing ? 1 : models.Count;
        for (int i = 0; i < count && !refining; i++)
        {
            // next advances before use, so with three models and next at 0 the first model visited
            // is index 1. The modulo keeps it in range after Unregister shrinks the list.
            next = (next + 1) % models.Count;
            ModelImplementation model = models[next].Model;
            if (model != null && model.IsInitialized && !model.IsDiscarded)
            {
                // Not awaited; RefineAsync catches its own failures except cancellation.
                _ = RefineAsync(model);
            }
        }
    }

    /// <summary>Plans the swaps from the shown levels to the budget's choice and carries out the best one.</summary>
    internal async System.Threading.Tasks.Task<bool> RefineAsync(ModelImplementation model)
    {
        InitOptions options = streamControllerInitOptions;
        Simplifier.SimplifySettings settings = new Simplifier.SimplifySettings
        {
            MaxSteps = options.TriangleBudget,
            ErrorThreshold = options.CloseUpDistance,
            HighErrorBudget = options.DistanceFactor,
            LowErrorBudget = options.CloseUpDistanceFactor,
            IncludeBorders = options.DistanceTo == DistanceMode.Centre
        };
        ModelNode root = model.GetModel();
        TreeNode shown = Simplifier.BuildTree(root).Item1;
        TreeNode wanted = Simplifier.Simplify(new List<ModelNode> { root }, options.TriangleBudget, settings)[0];
        List<SwapPlanner.SwapCandidate> candidates = new List<SwapPlanner.SwapCandidate>();
        SwapPlanner.PlanSwaps(shown, wanted, candidates);
        // The limit is converted to bytes, so 4 MB allows 4 × 1024 × 1024 = 4194304. Candidates
        // above it, or with any target level that is not valid, are dropped.
        candidates.RemoveAll(c => c.ByteCost > options.MaxDownloadSizeInMB * 1024 * 1024 || c.Targets.Exists(t => !t.Group.IsValidLevel(t.Index)));
        SwapPlanner.SwapCandidate? best = SwapPlanner.PickBestCandidate(candidates, false);
        // refining is still untouched here, so Update may try another model in the same loop.
        if (best == null)
        {
            return false;
        }
        refining = true;
        try
        {
            // The sources are retained for the download and released in the finally block whether
            // it succeeds, fails or is cancelled.
            best.Value.Sources.ForEach(s => s.Group.Retain());
            List<ModelBundle> bundles;
            try
            {
                bundles = await ModelLoader.LoadModelsAsync(best.Value.Targets, lifetime.Token);
            }
            finally
            {
                best.Value.Sources.ForEach(s => s.Group.Release());
            }
            // Only a LeafToBranch swap unloads its sources, and only after the new bundles have
            // loaded.
            if (best.Value.Kind == SwapPlanner.SwapCandidate.SwapKind.LeafToBranch)
            {
                best.Value.Sources.ForEach(s => s.Group.Unload());
            }
            bundles.ForEach(model.EnqueueRender);
            return true;
        }
        catch (Exception e) when (!(e is OperationCanceledException))
        {
            // Cancellation is not caught here and reaches the caller; other errors are logged and
            // give false.
            Debug.LogException(e);
            return false;
        }
        finally
        {
            // Cleared on every path so Update can start the next refinement.
            refining = false;
        }
    }

    private void OnDestroy()
    {
        lifetime.Cancel();
    }
}
