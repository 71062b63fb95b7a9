/*
 * Holds a height in meters and works through a whole count of small units (centimeters in metric,
 * inches in imperial), splitting that count by quotient and remainder into the two shown digits.
 * The step methods move the height by one big or small unit with no limit. ClampHeight and the
 * limit checks keep the value on the unit grid between 1 m and 2.2 m. Switching unit changes only
 * the unit, never the stored meters.
 */
using UnityEngine;
using VRMeeting.SavedData;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The user's height for calibration, kept in meters and shown as two digits in the current unit:
    /// meters and centimeters, or feet and inches.
    /// </summary>
    public class HeightInformationMenuModel
    {
        private const float DefaultHeightMeters = 1.7f;

        private const float MinHeightMeters = 1f;

        private const float MaxHeightMeters = 2.2f;

        private const float MetersPerInch = 0.0254f;

        private const int InchesPerFoot = 12;

        private const int CentimetersPerMeter = 100;

        public CalibrationUnit CurrentUnit { get; set; } = CalibrationUnit.Metric;

        public float HeightMeters { get; private set; } = DefaultHeightMeters;

        /// <summary>
        /// One big step is a foot (12 × 0.0254 = 0.3048 m) in imperial, or a whole meter in metric.
        /// </summary>
        private float Digit1Step
        {
            get { return CurrentUnit == CalibrationUnit.Imperial ? MetersPerInch * InchesPerFoot : 1f; }
        }

        private float Digit2Step
        {
            get { return CurrentUnit == CalibrationUnit.Imperial ? MetersPerInch : 1f / CentimetersPerMeter; }
        }

        private int Digit2Count
        {
            get { return CurrentUnit == CalibrationUnit.Imperial ? InchesPerFoot : CentimetersPerMeter; }
        }

        /// <summary>
        /// The height rounded to the nearest small unit. For example, 1.7 m is 170 in metric, and
        /// 1.7 / 0.0254 = 66.93, which rounds to 67 inches, in imperial.
        /// </summary>
        private int SmallUnits
        {
            get { return Mathf.RoundToInt(HeightMeters / Digit2Step); }
        }

        private int MinSmallUnits
        {
            // The 0.001 slack stops float error from pushing an exact limit up to the next unit.
            // Metric gives 100 cm; imperial gives 1 / 0.0254 = 39.37, whose ceiling is 40 inches.
            get { return Mathf.CeilToInt(MinHeightMeters / Digit2Step - 0.001f); }
        }

        private int MaxSmallUnits
        {
            // Metric gives 220 cm; imperial gives 2.2 / 0.0254 = 86.61, whose floor is 86 inches.
            get { return Mathf.FloorToInt(MaxHeightMeters / Digit2Step + 0.001f); }
        }

        public void SetMetric(float metricHeight)
        {
            HeightMeters = metricHeight;
        }

        public void SetToDefaultHeight()
        {
            HeightMeters = DefaultHeightMeters;
        }

        public void SwitchUnit()
        {
            CurrentUnit = CurrentUnit == CalibrationUnit.Metric ? CalibrationUnit.Imperial : CalibrationUnit.Metric;
        }

        public int GetDigit1()
        {
            // Integer division: 67 inches gives 5 feet, and 170 cm gives 1 meter.
            return SmallUnits / Digit2Count;
        }

        public int GetDigit2()
        {
            // Remainder: 67 inches gives 7, and 170 cm gives 70.
            return SmallUnits % Digit2Count;
        }

        public void IncreaseDigit1()
        {
            HeightMeters += Digit1Step;
        }

        public void DecreaseDigit1()
        {
            HeightMeters -= Digit1Step;
        }

        public void IncreaseDigit2()
        {
            HeightMeters += Digit2Step;
        }

        public void DecreaseDigit2()
        {
            HeightMeters -= Digit2Step;
        }

        public void Rounding()
        {
            // Snaps the height onto the current unit's grid. For example, 1.7 m in imperial
            // becomes 67 × 0.0254 = 1.7018 m.
            HeightMeters = SmallUnits * Digit2Step;
        }

        public void ClampHeight()
        {
            // Rounds to small units, clamps to the unit's limits, then converts back, so the
            // result also lies on the grid.
            HeightMeters = Mathf.Clamp(SmallUnits, MinSmallUnits, MaxSmallUnits) * Digit2Step;
        }

        public bool ReachValueLowerLimit()
        {
            return SmallUnits <= MinSmallUnits;
        }

        public bool ReachValueUpperLimit()
        {
            return SmallUnits >= MaxSmallUnits;
        }

        public bool ReachDigit1LowerLimit()
        {
            // True when one big step down would fall below the minimum; for example, 150 cm minus
            // 100 is 50, which is under 100.
            return SmallUnits - Digit2Count < MinSmallUnits;
        }

        public bool ReachDigit1UpperLimit()
        {
            return SmallUnits + Digit2Count > MaxSmallUnits;
        }

        public bool ReachDigit2LowerLimit()
        {
            return GetDigit2() == 0;
        }

        public bool ReachDigit2UpperLimit()
        {
            // The second digit tops out at 99 in metric and 11 in imperial.
            return GetDigit2() == Digit2Count - 1;
        }
    }
}
