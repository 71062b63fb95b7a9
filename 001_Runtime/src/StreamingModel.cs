/*
 * On Start, builds a ModelImplementation from the inspector fields and points it at this object's
 * transform. Its success and failure hooks log a line, then call the callbacks stored by
 * SetLoadedCallback and SetLoadFailedCallback. A StreamController, found in the scene if none is
 * assigned, gets this model registered; without one, the model views through Camera.main. Loading
 * then starts. OnDestroy cancels the shared token, discards the model and unregisters it.
 */
using System;
using System.Threading;
using ModelLoading;
using UnityEngine;
using Valsafen;

/// <summary>
/// A polygon-streaming model in the scene: loads the container at sourceUrl into its own transform (one object per
/// node) and lets its StreamController refine the levels of detail.
/// </summary>
public class StreamingModel : MonoBehaviour
{
    public string sourceUrl;
    public string hashCode;
    public StreamController streamController;
    public NormalsMode normals = NormalsMode.OriginalVertexNormals;
    public bool lightProbeUsage = true;
    public bool customMaterials;
    public Material material;
    public Material transparentMaterial;
    public StreamingModelRuntimeOptions StreamingRuntimeOptionsSettings = new StreamingModelRuntimeOptions();

    /// <summary>
    /// One token source covers the model's whole life: its token goes to both the constructor and
    /// EnsureLoading, and OnDestroy cancels it.
    /// </summary>
    private readonly CancellationTokenSource lifetime = new CancellationTokenSource();
    private Action loadedCallback;
    private Action<Exception> loadFailedCallback;

    internal ModelImplementation Model { get; private set; }

    public void SetLoadedCallback(Action callback)
    {
        loadedCallback = callback;
    }

    public void SetLoadFailedCallback(Action<Exception> callback)
    {
        loadFailedCallback = callback;
    }

    private void Start()
    {
        if (streamController == null)
        {
            streamController = FindObjectOfType<StreamController>();
        }
        MaterialFlags flags = new MaterialFlags();
        flags.normals = normals;
        flags.customMaterials = customMaterials;
        flags.lightProbeUsage = lightProbeUsage;
        Model = new ModelImplementation(sourceUrl, hashCode, material, transparentMaterial, flags, StreamingRuntimeOptionsSettings, lifetime.Token);
        Model.GeometryTransform = transform;
        // The lambdas read loadedCallback and loadFailedCallback when they run. A callback set
        // after Start still fires if it is set before the load ends.
        Model.OnLoadSuccess = () =>
        {
            Debug.Log("[StreamingModel][Start] Loaded " + sourceUrl);
            loadedCallback?.Invoke();
        };
        Model.OnLoadFail = e =>
        {
            Debug.LogWarning("[StreamingModel][Start] Load failed: " + sourceUrl + " " + e?.Message);
            loadFailedCallback?.Invoke(e);
        };
        if (streamController != null)
        {
            streamController.Register(this);
        }
        else
        {
            // Camera.main is read once here, and is null when no camera carries the MainCamera
            // tag.
            Model.ViewerCamera = Camera.main;
        }
        Model.EnsureLoading(lifetime.Token);
    }

    private void OnDestroy()
    {
        lifetime.Cancel();
        Model?.Discard();
        if (streamController != null)
        {
            streamController.Unregister(this);
        }
    }
}
