/*
 * A menu button that flips between Normal and Clicked on each press and publishes a
 * GeneiButtonPressEvent on the EventBus with its state, react type, target menu prefab, bounce
 * callback and buttonId. Assigning ReactTargetMenuPrefab re-derives the state from the
 * SubMenuController on that prefab, but only while the application is playing; otherwise the state
 * is Normal.
 */
using System;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
	public class GenieButtonController : ContentButtonController
	{
		public string buttonId = "";

		[SerializeField]
		protected GenieButtonReactType reactType;

		[SerializeField]
		protected GameObject reactTargetMenuPrefab;

		public GenieButtonReactType BtnReactType
		{
			get
			{
				return reactType;
			}
			set
			{
				reactType = value;
			}
		}

		public GameObject ReactTargetMenuPrefab
		{
			get
			{
				return reactTargetMenuPrefab;
			}
			set
			{
				reactTargetMenuPrefab = value;
				UpdateCurrentBtnState();
			}
		}

		/// <summary>
		/// SetBtnState runs only when the derived state differs from btnState, so assigning a
		/// target that yields the same state leaves the button untouched.
		/// </summary>
		protected void UpdateCurrentBtnState()
		{
			BtnState bS = GetCurrentBtnState();
			if (btnState != bS)
			{
				btnState = bS;
				SetBtnState(bS);
			}
		}

		protected virtual BtnState GetCurrentBtnState()
		{
			if (Application.isPlaying)
			{
				SubMenuController component = reactTargetMenuPrefab.GetComponent<SubMenuController>();
				if (null != component)
				{
					return component.GetRelatedBtnState(reactType, reactTargetMenuPrefab);
				}
			}
			return BtnState.Normal;
		}

		/// <summary>
		/// The new state is set before the event is sent, so the event carries it: a press in
		/// Normal sends Clicked. Presses in any other state are ignored and send no event.
		/// </summary>
		public override void OnButtonPressed(Hand hand, InputInfo info)
		{
			switch (btnState)
			{
			case BtnState.Normal:
				SetBtnState(BtnState.Clicked);
				SendPressEvent(hand, info);
				break;
			case BtnState.Clicked:
				SetBtnState(BtnState.Normal);
				SendPressEvent(hand, info);
				break;
			}
		}

		protected void SendPressEvent(Hand hand, InputInfo info)
		{
			Action buttonBounceFinishCallback = null;
			// With the Callback bounce type, receivers get a callback that resets the button to
			// Normal when the bounce ends; otherwise the event carries null.
			if (btnBounceType == BtnBounceType.Callback)
			{
				buttonBounceFinishCallback = delegate
				{
					SetBtnState(BtnState.Normal);
				};
			}
			EventBus.TriggerEvent(new GeneiButtonPressEvent(hand, info, btnState, reactType, reactTargetMenuPrefab, buttonBounceFinishCallback, buttonId));
		}
	}
}
