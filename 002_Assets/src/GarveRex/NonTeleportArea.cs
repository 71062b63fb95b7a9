/*
 * A Visual Scripting node that raises an AddNonTeleportArea event for the target GameObject, or
 * for the graph's own object when the port is unconnected. It then continues flow through
 * outputTrigger.
 */
using UnityEngine;

using Unity.VisualScripting;
using CommonComponent;

using GarveRex.Events;
using GarveRex.Models;

namespace GarveRex {
    public class NonTeleportArea : Unit {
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

		protected override void Definition() {
            inputTrigger = ControlInput("inputTrigger", InputCallback);
			outputTrigger = ControlOutput("outputTrigger");

			inputGameobject = ValueInput<GameObject>("inputGameobject", null).NullMeansSelf();
		}

        private ControlOutput InputCallback(Flow flow) {
			// Log lines from this node carry the tag [TeleportArea], not the class name.
			Debug.Log("[TeleportArea]:[InputCallback]");
			var sObjInput = flow.GetValue<GameObject>(inputGameobject);
			// A null object sends no event, but flow still continues.
			if (null != sObjInput) {
				string debugInfo = "";
				debugInfo += "Send Event";

				Debug.Log("[TeleportArea]:[InputCallback]: " + debugInfo);
				EventBus.TriggerEvent(new AddNonTeleportArea(sObjInput));
			}
			return outputTrigger;
		}
	}
}
