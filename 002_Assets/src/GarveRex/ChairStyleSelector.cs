/*
 * A Visual Scripting node that raises an AddChairStyle event pairing the target GameObject with
 * the list of chair styles set in the inspector. It then continues flow through outputTrigger.
 */
using System.Collections.Generic;
using UnityEngine;

using Unity.VisualScripting;
using CommonComponent;

using GarveRex.Events;
using GarveRex.Models;

namespace GarveRex {
    public class ChairStyleSelector : Unit {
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
		/// Starts as an empty list, so a fresh node sends an empty list rather than null. This
		/// field's own list is handed to the event on each entry.
		/// </summary>
		[Inspectable]
		public List<ChairStyle> listChairStyle = new List<ChairStyle>();

		protected override void Definition() {
            inputTrigger = ControlInput("inputTrigger", InputCallback);

			outputTrigger = ControlOutput("outputTrigger");

			inputGameobject = ValueInput<GameObject>("inputGameobject", null).NullMeansSelf();

			Succession(inputTrigger, outputTrigger);
		}

        private ControlOutput InputCallback(Flow flow) {
			Debug.Log("[ChairStyleSelector]:[InputCallback]");
			var sObjInput = flow.GetValue<GameObject>(inputGameobject);
			if (null != sObjInput) {
				string debugInfo = "";
				debugInfo += "Send Event";

				Debug.Log("[ChairStyleSelector]:[InputCallback]: " + debugInfo);
				EventBus.TriggerEvent(new AddChairStyle(sObjInput, listChairStyle));
			}
			return outputTrigger;
		}
	}
}
