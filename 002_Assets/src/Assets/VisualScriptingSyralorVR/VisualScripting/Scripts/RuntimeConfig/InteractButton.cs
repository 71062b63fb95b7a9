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

			inputGameobject = ValueInput<GameObject>("inputGameobject", null).NullMeansSelf();
		}

        private ControlOutput InputCallback(Flow flow) {
			Debug.Log("[InteractButton]:[InputCallback]");
			var sObjInput = flow.GetValue<GameObject>(inputGameobject);
			if (sObjInput != null) {
				string debugInfo = "";
				debugInfo += "Send Event";

				Debug.Log("[InteractButton]:[InputCallback]: " + debugInfo);

				List<InteractReaction> listInteractReaction = new List<InteractReaction>();
				listInteractReaction.AddRange(listPlayVideo);
				listInteractReaction.AddRange(listStopVideo);
				listInteractReaction.AddRange(listPlayAudio);
				listInteractReaction.AddRange(listStopAudio);

				listInteractReaction.AddRange(listCreateWeb);
				listInteractReaction.AddRange(listCloseWeb);

				listInteractReaction.AddRange(listShowObject);
				listInteractReaction.AddRange(listHideObject);

				listInteractReaction.AddRange(listPlayAnimatior);
				listInteractReaction.AddRange(listStopAnimatior);

				List<TimeLineEventModel> listTimeLineEvent = new List<TimeLineEventModel>();
				listTimeLineEvent.AddRange(listStartTimeLine);
				listTimeLineEvent.AddRange(listStopTimeLine);

				EventBus.TriggerEvent(new AddInteractButton(uniqueID, enableMultiPlayer, boxCollider, sObjInput, normalButton, hoverButton, pressedButton, listInteractReaction, listTimeLineEvent));
			}
			return outputTrigger;
		}
	}
}
