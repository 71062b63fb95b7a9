/*
 * A Visual Scripting node that raises an AddBulletin event carrying the target GameObject (or the
 * graph's own object if the port is unconnected) together with the inspector's bulletinTag. It
 * then lets flow continue through outputTrigger.
 */
using UnityEngine;

using Unity.VisualScripting;
using CommonComponent;

using GarveRex.Events;
using GarveRex.Models;

namespace GarveRex {
    public class Bulletin : Unit {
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
		/// Passed through as is; an empty or null tag is not filtered here.
		/// </summary>
		[Inspectable]
		public string bulletinTag;

		protected override void Definition() {
            inputTrigger = ControlInput("inputTrigger", InputCallback);
			outputTrigger = ControlOutput("outputTrigger");
			Succession(inputTrigger, outputTrigger);

			inputGameobject = ValueInput<GameObject>("inputGameobject", null).NullMeansSelf();
		}

        private ControlOutput InputCallback(Flow flow) {
			Debug.Log("[Bulletin]:[InputCallback]");
			var sObjInput = flow.GetValue<GameObject>(inputGameobject);
			// With a null object there is no event, but flow still continues.
			if (null != sObjInput) {
				string debugInfo = "";
				debugInfo += "Send Event";

				Debug.Log("[Bulletin]:[InputCallback]: " + debugInfo);
				EventBus.TriggerEvent(new AddBulletin(sObjInput, bulletinTag));
			}
			return outputTrigger;
		}
	}
}
