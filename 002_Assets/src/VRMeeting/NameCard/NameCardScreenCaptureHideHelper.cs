/*
 * While a screen capture tool exists, moves this object and every descendant, inactive ones
 * included, from the UI layer to UIExcludeFromScreenCapture, and moves them back when the tool is
 * destroyed. Layer ids are looked up once in Start before the subscriptions begin, and OnDestroy
 * removes the subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using ScreenCaptureToolEvents = VRMeeting.Events.ScreenCapture;

namespace VRMeeting.NameCard
{
  public class NameCardScreenCaptureHideHelper : MonoBehaviour
  {
    /// <summary>
    /// Unity's NameToLayer returns -1 for a layer name that is not defined.
    /// </summary>
    private int layer_UI;
    private int layer_UIEFSC;

    void Start()
    {
      CacheLayerInfos();
      
      CommonComponent.EventBus.StartListeningEvent<ScreenCaptureToolEvents.CreateScreenCaptureToolEvent>(OnCreateScreenCaptureTool);
      CommonComponent.EventBus.StartListeningEvent<ScreenCaptureToolEvents.DestroyScreenCaptureToolEvent>(OnDestroyScreenCaptureTool);
    }

    void OnDestroy()
    {
      CommonComponent.EventBus.StopListeningEvent<ScreenCaptureToolEvents.CreateScreenCaptureToolEvent>(OnCreateScreenCaptureTool);
      CommonComponent.EventBus.StopListeningEvent<ScreenCaptureToolEvents.DestroyScreenCaptureToolEvent>(OnDestroyScreenCaptureTool);
    }


    void CacheLayerInfos()
    {
      layer_UI    = LayerMask.NameToLayer("UI");
      layer_UIEFSC = LayerMask.NameToLayer("UIExcludeFromScreenCapture");
    }

    #region Event Handler

    void OnCreateScreenCaptureTool(ScreenCaptureToolEvents.CreateScreenCaptureToolEvent a)
    {
      ChangeSpecificLayerObjectsToAnotherLayer
        (
          KeyValuePair.Create(layer_UI   , layer_UIEFSC)
        );
    }

    void OnDestroyScreenCaptureTool(ScreenCaptureToolEvents.DestroyScreenCaptureToolEvent a)
    {
      ChangeSpecificLayerObjectsToAnotherLayer
        (
          KeyValuePair.Create(layer_UIEFSC , layer_UI)
        );
    }

    #endregion

    /// <param name="fromToLayerPairs">Key，Value分别为从哪个Layer，更换到哪个Layer。</param>
    void ChangeSpecificLayerObjectsToAnotherLayer(params KeyValuePair<int, int>[] fromToLayerPairs)
    {
      // Includes this object itself. Only objects on a pair's From layer are changed; objects on
      // any other layer are left alone.
      Transform[] allTransforms = transform
                                  .GetComponentsInChildren<Transform>(includeInactive: true); 

      foreach (Transform transform in allTransforms)
      {
        GameObject go = transform.gameObject;
        // Pairs are applied in order on each object, so an object moved by one pair could be
        // matched again by a later pair.
        foreach (KeyValuePair<int, int> pair in fromToLayerPairs)
        {
          if (go.layer.Equals(pair.Key))
            go.layer = pair.Value;
        }
      }
    }
  }
}
