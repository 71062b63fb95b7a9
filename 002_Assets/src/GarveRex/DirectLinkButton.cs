/*
 * A Visual Scripting node that turns the target GameObject into a link button by raising either a
 * deep-link event or a URL event, along with the three button-state objects from the inspector. At
 * most one event is sent per entry, and flow always continues through outputTrigger.
 */
using System;
using UnityEngine;

using Unity.VisualScripting;
using CommonComponent;

using GarveRex.Events;
using GarveRex.Models;

namespace GarveRex {
    public class DirectLinkButton : Unit {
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
		public string URL;
		[Inspectable]
		public string packageName;
		/// <summary>
		/// normalButton, hoverButton and pressedButton go into either event unchanged; null is not
		/// checked here.
		/// </summary>
		[Inspectable]
		public GameObject normalButton;
		[Inspectable]
		public GameObject hoverButton;
		[Inspectable]
		public GameObject pressedButton;

		protected override void Definition() {
            inputTrigger = ControlInput("inputTrigger", InputCallback);

			inputGameobject = ValueInput<GameObject>("inputGameobject", null).NullMeansSelf();
			outputTrigger = ControlOutput("outputTrigger");
			Succession(inputTrigger, outputTrigger);
		}

        private ControlOutput InputCallback(Flow flow) {
			Debug.Log("[DirectLinkButton]:[InputCallback]");
			var sObjInput = flow.GetValue<GameObject>(inputGameobject);
			if (sObjInput != null) {
				string debugInfo = "";
				debugInfo += "Send Event";

				Debug.Log("[DirectLinkButton]:[InputCallback]: " + debugInfo);
				// packageName wins over URL. With both packageName and URL set, only
				// AddDeepLinkButton is sent; with both null or empty, nothing is sent.
				if (!String.IsNullOrEmpty(packageName)) {
					Debug.Log("[DirectLinkButton]:[InputCallback]: AddDeepLinkButton");
					EventBus.TriggerEvent(new AddDeepLinkButton(sObjInput, packageName, normalButton, hoverButton, pressedButton));
				} else if (!String.IsNullOrEmpty(URL)) {
					Debug.Log("[DirectLinkButton]:[InputCallback]: AddUrlLinkButton");
					EventBus.TriggerEvent(new AddUrlLinkButton(sObjInput, URL, normalButton, hoverButton, pressedButton));
				}
			}
			return outputTrigger;
		}
	}
}
