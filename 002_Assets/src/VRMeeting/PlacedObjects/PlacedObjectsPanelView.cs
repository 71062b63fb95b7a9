/*
 * Shows the placed objects its caller gives it and passes the user's presses back as observables.
 * UpdateList rebuilds the rows, and a row press is pushed to onPlacedObjectPanelListUnitFocused.
 * Setting focusedPlacedObjectInfo refreshes the preview and every row's focus. The dialog shows
 * whatever payload is set and hides on null. The view destroys itself on
 * DestroyPlacedObjectsListPanelEvent.
 */
using System;
using System.Collections.Generic;
using CommonComponent;
using SmartLocalization;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VRMeeting.Events.PlacedObjects;
using VRMeeting.ObjectThumbnail;

namespace VRMeeting.PlacedObjects
{
    /// <summary>
    /// The placed-objects panel: the public and the private objects' lists (or an empty view when there are none), the
    /// focused object's thumbnail and name with its remove and transform buttons, the remove-all buttons, the dialog
    /// that asks before removing, back and close. It goes when the panel is to be destroyed.
    /// </summary>
    public class PlacedObjectsPanelView : MonoBehaviour
    {
        [SerializeField] private GameObject dashboard;
        [SerializeField] private GameObject emptyView;
        [SerializeField] private Transform publicList;
        [SerializeField] private Transform privateList;
        [SerializeField] private GameObject listUnitPrefab;
        [SerializeField] private Button publicRemoveAllBtn;
        [SerializeField] private Button privateRemoveAllBtn;
        [SerializeField] private RawImage previewThumbnail;
        [SerializeField] private Text previewName;
        [SerializeField] private Button removePreviewingObjectBtn;
        [SerializeField] private Button modelTransformBtn;
        [SerializeField] private GameObject dialog;
        [SerializeField] private Text dialogTitle;
        [SerializeField] private Text dialogContent;
        [SerializeField] private Button dialogPositiveBtn;
        [SerializeField] private Text dialogPositiveText;
        [SerializeField] private Button dialogNegativeBtn;
        [SerializeField] private Text dialogNegativeText;
        [SerializeField] private Button backBtn;
        [SerializeField] private Button closeBtn;

        /// <summary>
        /// Setting it runs the Awake subscription, and the rows compare against it by reference.
        /// </summary>
        internal ReactiveProperty<PlacedObjectInfo> focusedPlacedObjectInfo = new ReactiveProperty<PlacedObjectInfo>();

        /// <summary>
        /// Fed by every row's toggle through AddUnits, and disposed along with the view through
        /// AddTo.
        /// </summary>
        readonly Subject<PlacedObjectPanelListUnit> onPlacedObjectPanelListUnitFocused = new Subject<PlacedObjectPanelListUnit>();
        internal IObservable<PlacedObjectPanelListUnit> onPlacedObjectPanelListUnitFocusedAsObservable => onPlacedObjectPanelListUnitFocused;

        /// <summary>
        /// Each access builds a new observable from the button, whose listener is added on
        /// subscribe and removed on dispose.
        /// </summary>
        internal IObservable<Unit> onPublicRemoveAllBtnClickedAsObservable => OnClickAsObservable(publicRemoveAllBtn);
        internal IObservable<Unit> onPrivateRemoveAllBtnClickedAsObservable => OnClickAsObservable(privateRemoveAllBtn);
        internal IObservable<Unit> onRemovePreviewingObjectBtnClickedAsObservable => OnClickAsObservable(removePreviewingObjectBtn);
        internal IObservable<Unit> onDialogPostiveBtnClickedAsObservable => OnClickAsObservable(dialogPositiveBtn);
        internal IObservable<Unit> onDialogNegativeBtnClickedAsObservable => OnClickAsObservable(dialogNegativeBtn);
        internal IObservable<Unit> onBackBtnClickedAsObservable => OnClickAsObservable(backBtn);
        internal IObservable<Unit> onCloseBtnClickedAsObservable => OnClickAsObservable(closeBtn);
        internal IObservable<Unit> onModelTransformBtnClickedAsObservable => OnClickAsObservable(modelTransformBtn);

        private readonly List<PlacedObjectPanelListUnit> units = new List<PlacedObjectPanelListUnit>();

        void Awake()
        {
            focusedPlacedObjectInfo.AddTo(this);
            onPlacedObjectPanelListUnitFocused.AddTo(this);
            // A ReactiveProperty sends its current value to a new subscriber, so the starting null
            // clears the preview and unfocuses the rows at once.
            focusedPlacedObjectInfo.Subscribe(info =>
            {
                RefreshPreviewThumbnailAndIndicator(info);
                ToggleOnUnitIfFocusedInfoMismatch(info);
            }).AddTo(this);
        }

        void OnEnable()
        {
            EventBus.StartListeningEvent<DestroyPlacedObjectsListPanelEvent>(OnDestroyPlacedObjectsListPanel);
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<DestroyPlacedObjectsListPanelEvent>(OnDestroyPlacedObjectsListPanel);
        }

        /// <summary>The focused object's thumbnail (when it has one) and name; its buttons as the object allows.</summary>
        internal void RefreshPreviewThumbnailAndIndicator(PlacedObjectInfo info)
        {
            // Only infos that name a scene object can show a thumbnail, and only when that object
            // has an IThumbnailCapturable component. A null info leaves an empty name, a disabled
            // remove button and a hidden transform button.
            GameObject target = (info as ITargetGameObjectRef)?.targetGameObject;
            IThumbnailCapturable capturable = null != target ? target.GetComponent<IThumbnailCapturable>() : null;
            previewThumbnail.texture = null != capturable ? capturable.Thumbnail : null;
            previewName.text = null != info ? info.objectName : string.Empty;
            removePreviewingObjectBtn.interactable = null != info;
            // The transform button appears for shared models only, so a content window info hides
            // it.
            modelTransformBtn.gameObject.SetActive(info is SharedModelPlacedInfo);
        }

        internal void UpdateList(List<PlacedObjectInfo> publicInfos, List<PlacedObjectInfo> privateInfos)
        {
            foreach (PlacedObjectPanelListUnit unit in units)
            {
                // Destroy takes effect at the end of the frame, but the list is cleared now, so
                // focus updates from here on touch only the new rows.
                Destroy(unit.gameObject);
            }
            units.Clear();
            AddUnits(publicInfos, publicList);
            AddUnits(privateInfos, privateList);
            // Each remove-all button follows its own list: no public objects and two private ones
            // disable only the public button.
            publicRemoveAllBtn.interactable = publicInfos.Count > 0;
            privateRemoveAllBtn.interactable = privateInfos.Count > 0;
        }

        internal void ToggleOnUnitIfFocusedInfoMismatch(PlacedObjectInfo info)
        {
            foreach (PlacedObjectPanelListUnit unit in units)
            {
                // This is a reference comparison: a new info with the same name does not match,
                // and a null info unfocuses every row.
                unit.SetFocused(unit.GetInfo() == info);
            }
        }

        internal void SwitchDashboardView(bool hasAnyPlacedObjectInfos)
        {
            dashboard.SetActive(hasAnyPlacedObjectInfos);
            emptyView.SetActive(!hasAnyPlacedObjectInfos);
        }

        internal void SetDialogInfoAndState(PlacedObjectsPanelDialogPayload payload)
        {
            // A null payload hides the dialog and leaves its old texts in place.
            dialog.SetActive(null != payload);
            if (null == payload)
            {
                return;
            }
            dialogTitle.text = Localize(payload.title);
            dialogContent.text = Localize(payload.content);
            dialogPositiveText.text = Localize(payload.positiveBtnString);
            dialogNegativeText.text = Localize(payload.negativeBtnString);
        }

        private void AddUnits(List<PlacedObjectInfo> infos, Transform list)
        {
            for (int i = 0; i < infos.Count; i++)
            {
                PlacedObjectPanelListUnit unit = Instantiate(listUnitPrefab, list).GetComponent<PlacedObjectPanelListUnit>();
                // Rows are numbered per list, so both the public and the private list start at
                // Item 0.
                unit.name = "Item " + i;
                // The row's press goes straight into the subject, and the row is added to units so
                // that later rebuilds and focus passes reach it.
                unit.SetInfo(infos[i], onPlacedObjectPanelListUnitFocused.OnNext);
                units.Add(unit);
            }
        }

        /// <summary>A string key in the user's language; a text that is no key (already in the user's language) as it is.</summary>
        private static string Localize(string keyOrText)
        {
            // The fallback runs only when the lookup yields null, so an empty string from the
            // lookup is shown as it is.
            return LanguageManager.Instance.GetTextValue(keyOrText) ?? keyOrText;
        }

        private static IObservable<Unit> OnClickAsObservable(Button button)
        {
            return Observable.FromEvent<UnityAction, Unit>(h => () => h(Unit.Default), button.onClick.AddListener, button.onClick.RemoveListener);
        }

        private void OnDestroyPlacedObjectsListPanel(DestroyPlacedObjectsListPanelEvent theEvent)
        {
            // Subscriptions tied to this object with AddTo are disposed along with it.
            Destroy(gameObject);
        }
    }
}
