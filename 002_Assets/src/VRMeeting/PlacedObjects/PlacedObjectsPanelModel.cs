/*
 * Holds the data behind the placed-objects panel: it gathers per-type lists of placed-object infos
 * from event-bus replies, merges them into public and private lists, and drives focus and
 * confirmation-dialog state for removals. Start subscribes to the eight reply streams first, then
 * one frame later sends the retrieve requests and captures thumbnails. Each reply replaces its
 * type list with a copy sorted by name, and bursts of replies are coalesced into a single
 * public/private rebuild. Each removal path emits remove events, moves focus, purges the info from
 * every list, then signals that the lists changed.
 */
using CommonComponent;
using BRARIBEX.UnityPlugin.PoseTracker;
using Newtonsoft.Json;
using SmartLocalization;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using VRMeeting;
using VRMeeting.Events.ContextMenu;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.ObjectThumbnail;
using VRMeeting.Events.PlacedObjects;
using VRMeeting.Events.RoomDataEvents;
using VRMeeting.ObjectThumbnail;
using VRMeeting.Photon;
using VRMeeting.Session;
using VRMeeting.ToastNotification;
using VRMeeting.Widgets;
using static BRARIBEXWin32Api;

namespace VRMeeting.PlacedObjects
{
	public class PlacedObjectsPanelModel : MonoBehaviour
    {
		/// <summary>
		/// Fires right after the thumbnail-generation event has been triggered in
		/// CaptureThumbnails.
		/// </summary>
		readonly Subject<Unit> onThumbnailsCaptured = new Subject<Unit>();
		internal IObservable<Unit> onThumbnailsCapturedAsObservable => onThumbnailsCaptured;

		/// <summary>
		/// Raised after publicInfos and privateInfos change, either from the sampled rebuild or at
		/// the end of a removal path.
		/// </summary>
		readonly Subject<Unit> onPlacedObjectInfosRedistributed = new Subject<Unit>();
		internal IObservable<Unit> onPlacedObjectInfosRedistributedAsObservable => onPlacedObjectInfosRedistributed;

		/// <summary>
		/// Internal trigger fed by every reply stream; the sampled rebuild listens to it so many
		/// replies yield one rebuild.
		/// </summary>
		readonly Subject<Unit> onAnyTypePlacedObjectInfoListUpdate = new Subject<Unit>();

		/// <summary>
		/// Removal methods move this to a neighbouring info before purging;
		/// AskToRemoveFocusedPlacedObject and ExcuteModelTransformAction read it.
		/// </summary>
		internal ReactiveProperty<PlacedObjectInfo> focusedPlacedObjectInfo = new ReactiveProperty<PlacedObjectInfo>();
		/// <summary>
		/// Forced notify means every count change publishes, even when the boolean stays the same.
		/// </summary>
		internal ReactiveProperty<bool> hasAnyPlacedObjectInfos = new ReactiveProperty<bool>();
		/// <summary>
		/// A pending confirmation dialog, with null meaning none; both Excute methods clear it
		/// after running their action.
		/// </summary>
		internal ReactiveProperty<PlacedObjectsPanelDialogPayload> dialogPayload = new ReactiveProperty<PlacedObjectsPanelDialogPayload>();

		/// <summary>
		/// The rebuild assigns fresh lists, while removals mutate these lists in place. They hold
		/// the same info instances as the per-type lists.
		/// </summary>
		internal List<PlacedObjectInfo> publicInfos = new List<PlacedObjectInfo>();
		internal List<PlacedObjectInfo> privateInfos = new List<PlacedObjectInfo>();

		/// <summary>
		/// Each reply replaces these wholesale. GetEveryTypeInfos fixes their concatenation order,
		/// which becomes the type grouping inside publicInfos and privateInfos.
		/// </summary>
		List<PlacedObjectInfo> documentInfos = new List<PlacedObjectInfo>();
		List<PlacedObjectInfo> videoInfos = new List<PlacedObjectInfo>();
		List<PlacedObjectInfo> sharedModelInfos = new List<PlacedObjectInfo>();
		List<PlacedObjectInfo> imageInfos = new List<PlacedObjectInfo>();
		List<PlacedObjectInfo> webBrowserInfos = new List<PlacedObjectInfo>();
		List<PlacedObjectInfo> whiteboardInfos = new List<PlacedObjectInfo>();
		List<PlacedObjectInfo> drawlineInfos = new List<PlacedObjectInfo>();
		List<PlacedObjectInfo> annotationInfos = new List<PlacedObjectInfo>();

		/// <summary>
		/// Every Subscribe on one of these registers its own EventBus listener, so each reply event
		/// gets two listeners: one that stores the list and one that feeds the rebuild trigger.
		/// </summary>
		IObservable<ReturnDocumentPlacedInfosEvent> onReturnDocumentPlacedInfos = Observable.FromEvent<Callback<ReturnDocumentPlacedInfosEvent>, ReturnDocumentPlacedInfosEvent>(h => new Callback<ReturnDocumentPlacedInfosEvent>(h), EventBus.StartListeningEvent, EventBus.StopListeningEvent);
		IObservable<ReturnVideoPlacedInfosEvent> onReturnVideoPlacedInfos = Observable.FromEvent<Callback<ReturnVideoPlacedInfosEvent>, ReturnVideoPlacedInfosEvent>(h => new Callback<ReturnVideoPlacedInfosEvent>(h), EventBus.StartListeningEvent, EventBus.StopListeningEvent);
		IObservable<ReturnSharedModelPlacedInfosEvent> onReturnSharedModelPlacedInfos = Observable.FromEvent<Callback<ReturnSharedModelPlacedInfosEvent>, ReturnSharedModelPlacedInfosEvent>(h => new Callback<ReturnSharedModelPlacedInfosEvent>(h), EventBus.StartListeningEvent, EventBus.StopListeningEvent);
		IObservable<ReturnImagePlacedInfosEvent> onReturnImagePlacedInfos = Observable.FromEvent<Callback<ReturnImagePlacedInfosEvent>, ReturnImagePlacedInfosEvent>(h => new Callback<ReturnImagePlacedInfosEvent>(h), EventBus.StartListeningEvent, EventBus.StopListeningEvent);
		IObservable<ReturnWebBrowserPlacedInfosEvent> onReturnWebBrowserPlacedInfos = Observable.FromEvent<Callback<ReturnWebBrowserPlacedInfosEvent>, ReturnWebBrowserPlacedInfosEvent>(h => new Callback<ReturnWebBrowserPlacedInfosEvent>(h), EventBus.StartListeningEvent, EventBus.StopListeningEvent);
		IObservable<ReturnWhiteboardPlacedInfosEvent> onReturnWhiteboardPlacedInfos = Observable.FromEvent<Callback<ReturnWhiteboardPlacedInfosEvent>, ReturnWhiteboardPlacedInfosEvent>(h => new Callback<ReturnWhiteboardPlacedInfosEvent>(h), EventBus.StartListeningEvent, EventBus.StopListeningEvent);
		IObservable<ReturnDrawlinePlacedInfosEvent> onReturnDrawlinePlacedInfos = Observable.FromEvent<Callback<ReturnDrawlinePlacedInfosEvent>, ReturnDrawlinePlacedInfosEvent>(h => new Callback<ReturnDrawlinePlacedInfosEvent>(h), EventBus.StartListeningEvent, EventBus.StopListeningEvent);
		IObservable<ReturnAnnotationPlacedInfosEvent> onReturnAnnotationPlacedInfos = Observable.FromEvent<Callback<ReturnAnnotationPlacedInfosEvent>, ReturnAnnotationPlacedInfosEvent>(h => new Callback<ReturnAnnotationPlacedInfosEvent>(h), EventBus.StartListeningEvent, EventBus.StopListeningEvent);

		void Start()
		{
			// Subscriptions must exist before the retrieve requests go out, so binding happens
			// here and the requests wait a frame.
			RegisterDisposables();
			BindInfoCollectReacts();
			BindRedistributeReacts();

			Observable.NextFrame().Subscribe(_ =>
			{
				RetrieveAllTypePlacedObjects();
				// Runs straight after the requests and uses whatever infos the lists hold at that
				// moment.
				CaptureThumbnails();
			});
		}

		void RegisterDisposables()
        {
			// AddTo(this) disposes these when this component's GameObject is destroyed.
			onThumbnailsCaptured.AddTo(this);
			onAnyTypePlacedObjectInfoListUpdate.AddTo(this);
			onPlacedObjectInfosRedistributed.AddTo(this);
			focusedPlacedObjectInfo.AddTo(this);
			hasAnyPlacedObjectInfos.AddTo(this);
			dialogPayload.AddTo(this);
		}

		void BindInfoCollectReacts()
        {
            onReturnDocumentPlacedInfos.Subscribe(e =>
            {
				print("[PlacedObjectsPanelModel][onReturnDocumentPlacedInfos]");
				// Replaces rather than merges. For example, names "b","a" become ["a","b"], and
				// ties keep their arrival order because OrderBy is stable. The same pattern
				// repeats for every type below.
				documentInfos = e.infos.OrderBy(x => x.objectName).ToList();
            }).AddTo(this);

			onReturnVideoPlacedInfos.Subscribe(e =>
			{
				print("[PlacedObjectsPanelModel][onReturnVideoPlacedInfos]");
				videoInfos = e.infos.OrderBy(x => x.objectName).ToList();
			}).AddTo(this);

			onReturnSharedModelPlacedInfos.Subscribe(e =>
			{
				print("[PlacedObjectsPanelModel][onReturnSharedModelPlacedInfos]");
				sharedModelInfos = e.infos.OrderBy(x => x.objectName).ToList();
			}).AddTo(this);

			onReturnImagePlacedInfos.Subscribe(e =>
			{
				print("[PlacedObjectsPanelModel][onReturnImagePlacedInfos]");
				imageInfos = e.infos.OrderBy(x => x.objectName).ToList();
			}).AddTo(this);

			onReturnWebBrowserPlacedInfos.Subscribe(e =>
			{
				print("[PlacedObjectsPanelModel][onReturnWebBrowserPlacedInfos]");
				webBrowserInfos = e.infos.OrderBy(x => x.objectName).ToList();
			}).AddTo(this);

			onReturnWhiteboardPlacedInfos.Subscribe(e =>
			{
				print("[PlacedObjectsPanelModel][onReturnWhiteboardPlacedInfos]");
				whiteboardInfos = e.infos.OrderBy(x => x.objectName).ToList();
			}).AddTo(this);

			onReturnDrawlinePlacedInfos.Subscribe(e =>
			{
				print("[PlacedObjectsPanelModel][onReturnDrawlinePlacedInfos]");
				drawlineInfos = e.infos.OrderBy(x => x.objectName).ToList();
			}).AddTo(this);

			onReturnAnnotationPlacedInfos.Subscribe(e =>
			{
				print("[PlacedObjectsPanelModel][onReturnAnnotationPlacedInfos]");
				annotationInfos = e.infos.OrderBy(x => x.objectName).ToList();
			}).AddTo(this);
		}

		void BindRedistributeReacts()
        {
            // Turns a reply of any type into one Unit on the internal trigger.
            Observable.Merge(
                onReturnDocumentPlacedInfos.AsUnitObservable(),
                onReturnVideoPlacedInfos.AsUnitObservable(),
                onReturnSharedModelPlacedInfos.AsUnitObservable(),
				onReturnImagePlacedInfos.AsUnitObservable(),
				onReturnWebBrowserPlacedInfos.AsUnitObservable(),
				onReturnWhiteboardPlacedInfos.AsUnitObservable(),
				onReturnDrawlinePlacedInfos.AsUnitObservable(),
				onReturnAnnotationPlacedInfos.AsUnitObservable()
			).Subscribe(_ =>
			{
				onAnyTypePlacedObjectInfoListUpdate.OnNext(Unit.Default);
			}).AddTo(this);

			// SampleFrame(3) emits at most once per three-frame window and only if a trigger
			// arrived in it. Eight replies landing together therefore cause a single rebuild,
			// which runs after the storing handlers have replaced their lists.
			onAnyTypePlacedObjectInfoListUpdate.SampleFrame(3).Subscribe(_ =>
			{
				print("[PlacedObjectsPanelModel][Redistribute]");
				// Splits the flattened infos by isPublic, keeping type order first and name order
				// within each type.
				var infos = GetEveryTypeInfos().SelectMany(x => x);
				publicInfos = infos.Where(x => x.isPublic).ToList();
				privateInfos = infos.Where(x => !x.isPublic).ToList();
				onPlacedObjectInfosRedistributed.OnNext(Unit.Default);
			});

            // ObserveEveryValueChanged polls the counts each frame, so in-place removals are also
            // picked up. For example, public 1 and private 0 going to 0 and 0 publishes false.
            Observable.CombineLatest(
                this.ObserveEveryValueChanged(x => x.publicInfos.Count),
                this.ObserveEveryValueChanged(x => x.privateInfos.Count),
                (publicCount, privateCount) => publicCount > 0 || privateCount > 0
            ).Subscribe(hasAnyPlacedObjectInfos.SetValueAndForceNotify);
		}

        /// <summary>
        /// Five requests are sent while eight reply streams are listened to. Results come back
        /// through those streams, not as return values.
        /// </summary>
        void RetrieveAllTypePlacedObjects()
        {
			print("[PlacedObjectsPanelModel][RetrieveAllTypePlacedObjects]");
			EventBus.TriggerEvent(new RetrieveContentWindowPlacedInfosEvent());
			EventBus.TriggerEvent(new RetrieveSharedModelPlacedInfosEvent());
			EventBus.TriggerEvent(new RetrieveWhiteboardPlacedInfosEvent());
			EventBus.TriggerEvent(new RetrieveDrawlinePlacedInfosEvent());
			EventBus.TriggerEvent(new RetrieveAnnotationPlacedInfosEvent());
		}

		/// <summary>
		/// The ContextMenu attribute also lets this be run from the component's menu in the Unity
		/// inspector.
		/// </summary>
		[ContextMenu("CaptureThumbnails")]
		internal void CaptureThumbnails()
        {
			print("[PlacedObjectsPanelModel][CaptureThumbnails]");
			// Only infos that implement ITargetGameObjectRef, have a non-null target, and whose
			// target carries an IThumbnailCapturable component are passed on; every other info is
			// skipped without error.
			var thumbnailCapturables = GetEveryTypeInfos().SelectMany(x => x)
                .Select(x => x as ITargetGameObjectRef)
                .Where(goRef => goRef != null)
                .Select(x => x.targetGameObject)
                .Where(go => go != null)
                .Select(x => x.GetComponent<IThumbnailCapturable>())
                .Where(thumbnailCapturable => thumbnailCapturable != null)
                .ToList();
            EventBus.TriggerEvent(new GenerateObjectThumbnailsEvent(thumbnailCapturables));
			onThumbnailsCaptured.OnNext(Unit.Default);
		}

		/// <summary>
		/// The payload is cleared after the action runs, so any dialog the action itself set would
		/// be replaced by null.
		/// </summary>
		internal void ExcuteDialogPositiveAction()
		{
			dialogPayload.Value?.positiveAction?.Invoke();
			dialogPayload.Value = null;
		}

		internal void ExcuteDialogNegativeAction()
		{
			dialogPayload.Value?.negativeAction?.Invoke();
			dialogPayload.Value = null;
		}

		internal void AskToRemoveAllPublicObjects()
		{
			// Title, content and button texts are localization keys. A null negativeAction makes
			// cancel only close the dialog.
			dialogPayload.Value = new PlacedObjectsPanelDialogPayload(
				title: "STRING_PlacedObjects_DialogTitle_RemoveAllPublicObjects",
				content: "STRING_PlacedObjects_DialogContent_RemoveAllPublicObjects",
				positiveBtnString: "STRING_PlacedObjects_Button_RemoveAll",
                negativeBtnString: "STRING_BtnHint_Cancel",
                positiveAction: () =>
                {
                    RemoveAllPublicObjects();
				},
                negativeAction: null
            );
		}

		internal void AskToRemoveAllPrivateObjects()
		{
			dialogPayload.Value = new PlacedObjectsPanelDialogPayload(
				title: "STRING_PlacedObjects_DialogTitle_RemoveAllPrivateObjects",
				content: "STRING_PlacedObjects_DialogContent_RemoveAllPrivateObjects",
				positiveBtnString: "STRING_PlacedObjects_Button_RemoveAll",
				negativeBtnString: "STRING_BtnHint_Cancel",
				positiveAction: () =>
				{
					RemoveAllPrivateObjects();
				},
				negativeAction: null
			);
		}

		internal void AskToRemoveFocusedPlacedObject()
		{
			// With nothing focused, the name is null and string.Format inserts an empty string.
			var targetObjName = focusedPlacedObjectInfo.Value?.objectName;
			var title = "STRING_PlacedObjects_DialogTitle_RemoveObject";
			// Unlike the title, the content is localized and formatted here so it can carry the
			// object name.
			var content = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_PlacedObjects_DialogContent_RemoveObject"), targetObjName);
			dialogPayload.Value = new PlacedObjectsPanelDialogPayload(
				title: title,
				content: content,
				positiveBtnString: "STRING_AddressBook_Common_Remove_Button",
				negativeBtnString: "STRING_BtnHint_Cancel",
				positiveAction: () =>
				{
					// Reads the focus at confirm time, not at ask time, so a focus change while
					// the dialog is open changes which object is removed.
					RemoveFocusedPlacedObjectInfo();
				},
				negativeAction: null
			);
		}

		void RemoveTargetInfoAndRelatedObject(PlacedObjectInfo info)
		{
			// Order matters: the next focus must be found while the info is still in the lists,
			// because its index is needed. Purging follows, and listeners are told last.
			info.EmitRemoveEvent();
			focusedPlacedObjectInfo.Value = FindNextInfoToBeFocused(info);
			RemoveRecordAndResourcesInEveryTypeOfPlacedObject(info);
			onPlacedObjectInfosRedistributed.OnNext(Unit.Default);

			// Example with public [A,B,C]: removing B focuses C, and removing C focuses B.
			// Removing a lone A falls back to privateInfos[0] if one exists. Private removals
			// mirror this and fall back to publicInfos[0]. An info found in neither list gives
			// null.
			PlacedObjectInfo FindNextInfoToBeFocused(PlacedObjectInfo willRemoved)
            {
				PlacedObjectInfo nextInfo = null;
				int publicCount = publicInfos.Count;
				int privateCount = privateInfos.Count;

				if (publicInfos.Contains(willRemoved))
                {
					int index = publicInfos.IndexOf(willRemoved);
					bool exitHasNext = index + 1 < publicCount;
					bool exitHasBefore = index - 1 >= 0;

					nextInfo = exitHasNext ? publicInfos[index + 1] : exitHasBefore ? publicInfos[index - 1] : null;
					if (nextInfo == null && privateCount > 0)
					{
						nextInfo = privateInfos[0];
					}
				}
                else if (privateInfos.Contains(willRemoved))
                {
					int index = privateInfos.IndexOf(willRemoved);
					bool enterHasNext = index + 1 < privateCount;
					bool exitHasBefore = index - 1 >= 0;

					nextInfo = enterHasNext ? privateInfos[index + 1] : exitHasBefore ? privateInfos[index - 1] : null;
					if (nextInfo == null && publicCount > 0)
                    {
						nextInfo = publicInfos[0];
					}
				}

				return nextInfo;
            }
		}

		void RemoveRecordAndResourcesInEveryTypeOfPlacedObject(PlacedObjectInfo info)
        {
            // Removes every entry equal to info, so duplicates also go.
            void RemoveFromList(List<PlacedObjectInfo> list)
            {
				if (list.Contains(info))
				{
					list.RemoveAll(x => x == info);
				}
			}

			RemoveFromList(publicInfos);
            RemoveFromList(privateInfos);

			// Applies RemoveFromList to each of the eight type lists, which are the live fields
			// rather than copies.
			GetEveryTypeInfos().ToObservable().Subscribe(RemoveFromList);

			// Thumbnail disposal happens only when the target still exists and has a capturable
			// component. The early return is the final step, so nothing is skipped.
			if (info is ITargetGameObjectRef goRef && goRef.targetGameObject != null)
            {
                var thumbnailCapturable = goRef.targetGameObject.GetComponent<IThumbnailCapturable>();
                if (thumbnailCapturable == null) return;
                EventBus.TriggerEvent(new DisposeObjectThumbnailsEvent(new List<IThumbnailCapturable> { thumbnailCapturable }));
            }
        }

		/// <summary>
		/// Builds a new outer list on each call, but the inner lists are the live fields, so
		/// mutations through it reach the real data.
		/// </summary>
		List<List<PlacedObjectInfo>> GetEveryTypeInfos()
        {
			var everyTypeInfos = new List<List<PlacedObjectInfo>>();
			everyTypeInfos.Add(documentInfos);
			everyTypeInfos.Add(videoInfos);
			everyTypeInfos.Add(sharedModelInfos);
			everyTypeInfos.Add(imageInfos);
			everyTypeInfos.Add(webBrowserInfos);
			everyTypeInfos.Add(whiteboardInfos);
			everyTypeInfos.Add(drawlineInfos);
			everyTypeInfos.Add(annotationInfos);
			return everyTypeInfos;
		}

		void RemoveAllPublicObjects()
        {
			// Focus moves to the first private info before purging, since every public info is
			// about to disappear.
			publicInfos.ForEach(x => x.EmitRemoveEvent());
			focusedPlacedObjectInfo.Value = privateInfos.Count > 0 ? privateInfos[0] : null;

			// Iterates backwards because each call removes publicInfos[i] from publicInfos itself.
			// Only later indices shift, so i stays valid. For a count of 3, it visits 2, 1, 0.
			for (int i = publicInfos.Count - 1; i >= 0; --i)
			{
				RemoveRecordAndResourcesInEveryTypeOfPlacedObject(publicInfos[i]);
			}
			onPlacedObjectInfosRedistributed.OnNext(Unit.Default);

			// Only the public path asks the web service to clear the room's content data;
			// RemoveAllPrivateObjects does not.
			SendClearContentRoomDataRequest();
		}

		void RemoveAllPrivateObjects()
		{
			privateInfos.ForEach(x => x.EmitRemoveEvent());
			focusedPlacedObjectInfo.Value = publicInfos.Count > 0 ? publicInfos[0] : null;

			// Backwards for the same reason as above, since each call shrinks privateInfos.
			for (int i = privateInfos.Count - 1; i >= 0; --i)
			{
				RemoveRecordAndResourcesInEveryTypeOfPlacedObject(privateInfos[i]);
			}
			onPlacedObjectInfosRedistributed.OnNext(Unit.Default);
		}

		void RemoveFocusedPlacedObjectInfo()
        {
            // Does nothing when no info is focused.
            if (focusedPlacedObjectInfo.Value != null)
			{
				RemoveTargetInfoAndRelatedObject(focusedPlacedObjectInfo.Value);
			}
		}

		internal void BackToRolesAndPermissionPanel()
        {
			// Opens the other panel first, then asks, through the event bus, for this panel to be
			// destroyed.
			EventBus.TriggerEvent(new OpenRolesAndPermissionPanelEvent());
			Close();
		}

		internal void Close()
        {
			EventBus.TriggerEvent(new DestroyPlacedObjectsListPanelEvent());
		}

        internal void ExcuteModelTransformAction()
        {
            Debug.Log("[PlacedObjectsPanelModel][ExcuteModelTransformAction][Enter]");
            // Only a SharedModelPlacedInfo focus opens the transform menu and closes the panel.
            // Any other focus, including none, just logs an error.
            if (focusedPlacedObjectInfo.Value is SharedModelPlacedInfo)
            {
                Debug.Log("[PlacedObjectsPanelModel][ExcuteModelTransformAction] focusedPlacedObjectInfo is SharedModelPlacedInfo");
				var targetGameObject = (focusedPlacedObjectInfo.Value as SharedModelPlacedInfo).targetGameObject;
				EventBus.TriggerEvent(new OpenModelTransformMenuEvent(targetGameObject));
				EventBus.TriggerEvent(new DestroyPlacedObjectsListPanelEvent());
            }
            else
            {
                Debug.LogError("[PlacedObjectsPanelModel][ExcuteModelTransformAction] focusedPlacedObjectInfo is not SharedModelPlacedInfo");
            }
            Debug.Log("[PlacedObjectsPanelModel][ExcuteModelTransformAction][Leave]");
        }

        static internal void SendClearContentRoomDataRequest()
        {
			print("[PlacedObjectsPanelModel][SendClearContentRoomDataRequest]");
			// Static and fire-and-forget: the room id and token come from the current session
			// data, and the result is only logged.
			var s_helper = new VrMeetingWebServiceHelper();
			var newRetrieveContentRoomData = new RetrieveContentRoomData();
			newRetrieveContentRoomData.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
			newRetrieveContentRoomData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

			s_helper.ClearContentRoomDataRequest(
				newRetrieveContentRoomData,
				(_) => print("[PlacedObjectsPanelModel][SendClearContentRoomDataRequest] Done"),
				err => print("[PlacedObjectsPanelModel][SendClearContentRoomDataRequest] Err: " + err)
			);
		}
	}
}
