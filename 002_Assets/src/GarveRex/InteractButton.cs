/*
 * A Visual Scripting node that registers an interact button by raising one AddInteractButton
 * event. The event holds the target GameObject, its ID, the multiplayer flag, the collider, three
 * button-state objects and the configured reactions. InputCallback flattens the ten reaction lists
 * into one list and the two timeline lists into another, both built new on each entry. It then
 * sends the event and passes flow on through outputTrigger whether or not anything was sent.
 */
using System.Collections.Generic;
using UnityEngine;

using Unity.VisualScripting;
using CommonComponent;

using GarveRex.Events;
using GarveRex.Models;

namespace GarveRex {
    public class InteractButton : Unit {
		[DoNotSerialize]
		[PortLabelHidden]
		public ControlInput inputTrigger;

		[DoNotSerialize]
		[PortLabelHidden]
		public ControlOutput outputTrigger;

		[DoNotSerialize]
		[PortLabelHidden]
		[NullMeansSelf]
		public ValueInput inputGameobject;

		/// <summary>
		/// These inspector values reach the event unchanged. None is validated here, so a null
		/// boxCollider or button object is passed along.
		/// </summary>
		[Inspectable]
		public string uniqueID;
		[Inspectable]
		public bool enableMultiPlayer;
		[Inspectable]
		public BoxCollider boxCollider;
		[Inspectable]
		public GameObject normalButton;
		[Inspectable]
		public GameObject hoverButton;
		[Inspectable]
		public GameObject pressedButton;

		//Reactions
		[Inspectable]
		public List<PlayVideo> listPlayVideo;
		[Inspectable]
		public List<StopVideo> listStopVideo;
		[Inspectable]
		public List<PlayAudio> listPlayAudio;
		[Inspectable]
		public List<StopAudio> listStopAudio;

		[Inspectable]
		public List<CreateWeb> listCreateWeb;
		[Inspectable]
		public List<CloseWeb> listCloseWeb;

		[Inspectable]
		public List<ShowObject> listShowObject;
		[Inspectable]
		public List<HideObject> listHideObject;

		[Inspectable]
		public List<PlayAnimatior> listPlayAnimatior;
		[Inspectable]
		public List<StopAnimatior> listStopAnimatior;

		[Inspectable]
		public List<StartTimeLineEvent> listStartTimeLine;
		[Inspectable]
		public List<StopTimeLineEvent> listStopTimeLine;

		protected override void Definition() {
            inputTrigger = ControlInput("inputTrigger", InputCallback);
			outputTrigger = ControlOutput("outputTrigger");

			inputGameobject = ValueInput<GameObject>("inputGameobject", null).NullMeansSelf();
		}

        private ControlOutput InputCallback(Flow flow) {
			Debug.Log("[InteractButton]:[InputCallback]");
			var sObjInput = flow.GetValue<GameObject>(inputGameobject);
			// If the GameObject resolves to null, no lists are built and no event is sent.
			if (sObjInput != null) {
				string debugInfo = "";
				debugInfo += "Send Event";

				Debug.Log("[InteractButton]:[InputCallback]: " + debugInfo);

				// Fixed order: video play/stop, audio play/stop, web create/close, show/hide, then
				// animator play/stop, and null lists add nothing. With one CreateWeb and two
				// HideObject set, the list is CreateWeb, HideObject, HideObject.
				List<InteractReaction> listInteractReaction = new List<InteractReaction>();
				listInteractReaction.AddRange(listPlayVideo ?? new List<PlayVideo>());
				listInteractReaction.AddRange(listStopVideo ?? new List<StopVideo>());
				listInteractReaction.AddRange(listPlayAudio ?? new List<PlayAudio>());
				listInteractReaction.AddRange(listStopAudio ?? new List<StopAudio>());

				listInteractReaction.AddRange(listCreateWeb ?? new List<CreateWeb>());
				listInteractReaction.AddRange(listCloseWeb ?? new List<CloseWeb>());

				listInteractReaction.AddRange(listShowObject ?? new List<ShowObject>());
				listInteractReaction.AddRange(listHideObject ?? new List<HideObject>());

				listInteractReaction.AddRange(listPlayAnimatior ?? new List<PlayAnimatior>());
				listInteractReaction.AddRange(listStopAnimatior ?? new List<StopAnimatior>());

				// Timeline starts come before stops; one start and one stop give start, then stop.
				List<TimeLineEventModel> listTimeLineEvent = new List<TimeLineEventModel>();
				listTimeLineEvent.AddRange(listStartTimeLine ?? new List<StartTimeLineEvent>());
				listTimeLineEvent.AddRange(listStopTimeLine ?? new List<StopTimeLineEvent>());

				EventBus.TriggerEvent(new AddInteractButton(uniqueID, enableMultiPlayer, boxCollider, sObjInput, normalButton, hoverButton, pressedButton, listInteractReaction, listTimeLineEvent));
			}
			return outputTrigger;
		}
	}
}
