using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// A hand controller's shown model: the default one, or the one of a mode (the note pen while it hovers an
    /// annotation in note mode).
    /// </summary>
    public class ControllerModel : MonoBehaviour
    {
        public enum Mode
        {
            Default,
            Note
        }

        public Mode CurrentMode { get; private set; }

        /// <summary>On: the controller shows the mode's model; off: back to the default one if it showed that mode.</summary>
        public void SwitchMode(Mode mode, bool isOn)
        {
            if (isOn)
            {
                CurrentMode = mode;
            }
            else if (CurrentMode == mode)
            {
                CurrentMode = Mode.Default;
            }
        }
    }
}
