/*
 * Drives a two-digit height picker. Each button handler changes the HeightInformationMenuModel and
 * then calls Refresh, which switches the view to the model's unit, rounds and clamps the value,
 * enables each arrow, and writes both digits to the view. The confirm button passes the height in
 * meters and the unit to ConfirmButtonCallback, and the back button fires BackButtonCallback. Both
 * callbacks are optional and are skipped when null.
 */
using System;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.UI;
using VRMeeting.SavedData;

namespace VRMeeting.Menu
{
	public class HeightInformationMenuController : MenuController
	{
		private HeightInformationMenuModel heightInformationMenuModel;

		private HeightInformationMenuView heightInformationMenuView;

		/// <summary>
		/// Receives the model's HeightMeters value, not the displayed digits, along with the
		/// current unit.
		/// </summary>
		public Action<float, CalibrationUnit> ConfirmButtonCallback { get; set; }

		public Action BackButtonCallback { get; set; }

		private void OnEnable()
		{
			EventBus.TriggerEvent(new MenuFocusEvent(base.gameObject.name));
			heightInformationMenuView.ChangeLanguage();
		}

		private void OnDisable()
		{
			EventBus.TriggerEvent(new MenuLeaveFocusEvent(base.gameObject.name));
		}

		/// <summary>
		/// base.Awake has to run first because Refresh dereferences both the model and the view
		/// fields.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			Refresh();
		}

		protected override void CreateMenuModel()
		{
			heightInformationMenuModel = new HeightInformationMenuModel();
		}

		protected override void SetMenuView(MenuView view)
		{
			heightInformationMenuView = view as HeightInformationMenuView;
		}

		public void OnButtonUp1Clicked()
		{
			heightInformationMenuModel.IncreaseDigit1();
			Refresh();
			PrintLog();
		}

		/// <summary>
		/// The height is loaded in meters before the unit is set. Refresh then rounds, clamps and
		/// redraws it in that unit.
		/// </summary>
		public void SetUnitAndHeight(CalibrationUnit unit, float metricHeight)
		{
			Debug.Log("[HeightInformationMenuController::SetUnitAndHeight] " + unit.ToString() + " " + metricHeight.ToString());
			heightInformationMenuModel.SetMetric(metricHeight);
			heightInformationMenuModel.CurrentUnit = unit;
			Refresh();
			PrintLog();
		}

		public void OnButtonDown1Clicked()
		{
			heightInformationMenuModel.DecreaseDigit1();
			Refresh();
			PrintLog();
		}

		public void OnButtonUp2Clicked()
		{
			heightInformationMenuModel.IncreaseDigit2();
			Refresh();
			PrintLog();
		}

		public void OnButtonDown2Clicked()
		{
			heightInformationMenuModel.DecreaseDigit2();
			Refresh();
			PrintLog();
		}

		public void OnUnitButtonClicked()
		{
			heightInformationMenuModel.SwitchUnit();
			Refresh();
			PrintLog();
		}

		private void Refresh()
		{
			if (heightInformationMenuModel.CurrentUnit == CalibrationUnit.Imperial)
			{
				heightInformationMenuView.SetToImperialUnit();
			}
			else
			{
				heightInformationMenuView.SetToMetricUnit();
			}
			// Rounding and clamping happen before the digits are read, so the values written below
			// come from the rounded and clamped height.
			CheckAndClampValueLimits();
			heightInformationMenuView.SetDigit1(heightInformationMenuModel.GetDigit1());
			heightInformationMenuView.SetDigit2(heightInformationMenuModel.GetDigit2());
		}

		private void CheckAndClampValueLimits()
		{
			heightInformationMenuModel.Rounding();
			heightInformationMenuModel.ClampHeight();
			// An arrow is disabled when either the whole height or its own digit has reached the
			// bound in that direction. For example, digit 1 down stays active only while neither
			// lower limit is reached.
			heightInformationMenuView.SetDigit1DownActive(!heightInformationMenuModel.ReachValueLowerLimit() && !heightInformationMenuModel.ReachDigit1LowerLimit());
			heightInformationMenuView.SetDigit2DownActive(!heightInformationMenuModel.ReachValueLowerLimit() && !heightInformationMenuModel.ReachDigit2LowerLimit());
			heightInformationMenuView.SetDigit1UpActive(!heightInformationMenuModel.ReachValueUpperLimit() && !heightInformationMenuModel.ReachDigit1UpperLimit());
			heightInformationMenuView.SetDigit2UpActive(!heightInformationMenuModel.ReachValueUpperLimit() && !heightInformationMenuModel.ReachDigit2UpperLimit());
		}

		public void OnConfirmButtonClicked()
		{
			if (ConfirmButtonCallback != null)
			{
				ConfirmButtonCallback(heightInformationMenuModel.HeightMeters, heightInformationMenuModel.CurrentUnit);
			}
		}

		public void OnDefaultHeightButtonClicked()
		{
			heightInformationMenuModel.SetToDefaultHeight();
			Refresh();
		}

		public void OnBackButtonClicked()
		{
			if (BackButtonCallback != null)
			{
				BackButtonCallback();
			}
		}

		/// <summary>
		/// This only forwards to the view; the controller keeps no flag of its own.
		/// </summary>
		public void SetBackButtonActive(bool active)
		{
			heightInformationMenuView.SetBackButtonActive(active);
		}

		private void PrintLog()
		{
		}
	}
}
