/*
 * A Visual Scripting node that raises an AddPortalButton event pairing the target GameObject with
 * a deepLinkTag, a portal transform object and two sets of three button-state objects, one plain
 * and one opened. Flow always continues through outputTrigger.
 */
using System;
using UnityEngine;

using Unity.VisualScripting;
using CommonComponent;

using GarveRex.Events;
using GarveRex.Models;

namespace GarveRex {
    public class PortalButton : Unit {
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
		/// An unsigned 32-bit value set in the inspector and passed into the event as is; zero is
		/// not treated specially here.
		/// </summary>
		[Inspectable]
		public UInt32 deepLinkTag;
		[Inspectable]
		public GameObject portalTransform;
		[Inspectable]
		public GameObject normalButton;
		[Inspectable]
		public GameObject hoverButton;
		[Inspectable]
		public GameObject pressedButton;
		[Inspectable]
		public GameObject openedNormalButton;
		[Inspectable]
		public GameObject openedHoverButton;
		[Inspectable]
		public GameObject openedPressedButton;

		protected override void Definition() {
            inputTrigger = ControlInput("inputTrigger", InputCallback);
			outputTrigger = ControlOutput("outputTrigger");
			Succession(inputTrigger, outputTrigger);

			inputGameobject = ValueInput<GameObject>("inputGameobject", null).NullMeansSelf();
		}

        private ControlOutput InputCallback(Flow flow) {
			Debug.Log("[PortalButton]:[InputCallback]");
			var sObjInput = flow.GetValue<GameObject>(inputGameobject);
			if (null != sObjInput) {
				string debugInfo = "";
				debugInfo += "Send Event";

				Debug.Log("[PortalButton]:[InputCallback]: " + debugInfo);
				// Argument order matters: tag, target and portal first, then normal, hover and
				// pressed for the plain set, then the same three for the opened set.
				EventBus.TriggerEvent(new AddPortalButton(deepLinkTag, sObjInput, portalTransform, normalButton, hoverButton, pressedButton, openedNormalButton, openedHoverButton, openedPressedButton));
			}
			return outputTrigger;
		}
	}
}
