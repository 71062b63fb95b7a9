/*
 * A Visual Scripting node that raises an AddBigScreen event for the given GameObject, which
 * defaults to the graph's own object when the port is unconnected. It then continues flow through
 * outputTrigger.
 */
using UnityEngine;

using Unity.VisualScripting;
using CommonComponent;

using GarveRex.Events;
using GarveRex.Models;

namespace GarveRex {
    public class BigScreen : Unit {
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
			// Succession tells the graph that entering inputTrigger leads on to outputTrigger.
			Succession(inputTrigger, outputTrigger);

			inputGameobject = ValueInput<GameObject>("inputGameobject", null).NullMeansSelf();
		}

        private ControlOutput InputCallback(Flow flow) {
			Debug.Log("[BigScreen]:[InputCallback]");
			var sObjInput = flow.GetValue<GameObject>(inputGameobject);
			// A null object skips the event but not the output.
			if (null != sObjInput) {
				string debugInfo = "";
				debugInfo += "Send Event";

				Debug.Log("[BigScreen]:[InputCallback]: " + debugInfo);
				EventBus.TriggerEvent(new AddBigScreen(sObjInput));
			}
			return outputTrigger;
		}
	}
}
