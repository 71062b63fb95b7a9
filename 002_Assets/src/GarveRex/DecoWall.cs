/*
 * A Visual Scripting node that, on entry, raises an AddDecoWall event for the target GameObject,
 * which is the graph's own object when the port is unconnected. It always continues flow through
 * outputTrigger.
 */
using UnityEngine;

using Unity.VisualScripting;
using CommonComponent;

using GarveRex.Events;
using GarveRex.Models;

namespace GarveRex {
    public class DecoWall : Unit {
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

			Succession(inputTrigger, outputTrigger);
		}

        private ControlOutput InputCallback(Flow flow) {
			Debug.Log("[DecoWall]:[InputCallback]");
			var sObjInput = flow.GetValue<GameObject>(inputGameobject);
			// Unity's overloaded null check also treats a destroyed object as null, so a destroyed
			// target sends no event.
			if (null != sObjInput) {
				string debugInfo = "";
				debugInfo += "Send Event";

				Debug.Log("[DecoWall]:[InputCallback]: " + debugInfo);
				EventBus.TriggerEvent(new AddDecoWall(sObjInput));
			}
			return outputTrigger;
		}
	}
}
