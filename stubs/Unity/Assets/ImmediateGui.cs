// Stand-in for Unity's immediate-mode GUI (OnGUI, GUI.Button, GUILayout.Button, GUI.Label, GUILayout.Label, GUI.TextField): each button drawn stands as an object "GUI/<text>" under its behaviour, pressed by the console's click; a label as "GUI/Label X,Y" (a layout label "GUI/Label N", the pass's N-th) with its text; a text field as "GUI/TextField X,Y", an input field the console's type fills.
using System;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public partial class GUI
    {
        public static bool Button(Rect position, string text)
        {
            return StandIn.ImmediateGui.Button(text);
        }

        public static void Label(Rect position, string text)
        {
            StandIn.ImmediateGui.Label(position, text);
        }

        public static string TextField(Rect position, string text, int maxLength)
        {
            return StandIn.ImmediateGui.TextField(position, text, maxLength);
        }
    }

    public static partial class GUILayout
    {
        public static bool Button(string text)
        {
            return StandIn.ImmediateGui.Button(text);
        }

        public static void Label(string text)
        {
            StandIn.ImmediateGui.LayoutLabel(text);
        }
    }
}

namespace UnityEngine.StandIn
{
    internal static class ImmediateGui
    {
        private static MonoBehaviour s_Current;
        private static int s_LayoutLabels;

        [RuntimeInitializeOnLoadMethod]
        private static void Hook()
        {
            Player.FrameEnded -= Repaint;
            Player.FrameEnded += Repaint;
        }

        /// <summary>Calls OnGUI of every active behaviour that has one, once a frame.</summary>
        private static void Repaint()
        {
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                MethodInfo onGui = behaviour.GetType().GetMethod("OnGUI", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (onGui == null || !behaviour.isActiveAndEnabled)
                {
                    continue;
                }
                s_Current = behaviour;
                s_LayoutLabels = 0;
                try
                {
                    onGui.Invoke(behaviour, null);
                }
                catch (TargetInvocationException e)
                {
                    Player.ReportException(e.InnerException ?? e);
                }
            }
            s_Current = null;
        }

        public static bool Button(string text)
        {
            GameObject buttonObj = Child(Child(s_Current.transform, "GUI"), text).gameObject;
            ImmediateGuiButton button = buttonObj.GetComponent<ImmediateGuiButton>();
            if (button == null)
            {
                button = buttonObj.AddComponent<ImmediateGuiButton>();
            }
            bool pressed = button.pressed;
            button.pressed = false;
            return pressed;
        }

        /// <summary>A label stands as the object "GUI/Label X,Y" (its place) with a Text of what it shows.</summary>
        public static void Label(Rect position, string text)
        {
            SetLabel("Label " + (int)position.x + "," + (int)position.y, text);
        }

        public static void LayoutLabel(string text)
        {
            SetLabel("Label " + s_LayoutLabels++, text);
        }

        private static void SetLabel(string name, string text)
        {
            GameObject labelObj = Child(Child(s_Current.transform, "GUI"), name).gameObject;
            UI.Text label = labelObj.GetComponent<UI.Text>() ?? labelObj.AddComponent<UI.Text>();
            label.text = text;
        }

        /// <summary>A text field stands as the object "GUI/TextField X,Y" with an input field: it shows the text it is given until typed into, then gives what was typed.</summary>
        public static string TextField(Rect position, string text, int maxLength)
        {
            GameObject fieldObj = Child(Child(s_Current.transform, "GUI"), "TextField " + (int)position.x + "," + (int)position.y).gameObject;
            ImmediateGuiTextField shown = fieldObj.GetComponent<ImmediateGuiTextField>() ?? fieldObj.AddComponent<ImmediateGuiTextField>();
            UI.InputField field = fieldObj.GetComponent<UI.InputField>() ?? fieldObj.AddComponent<UI.InputField>();
            if (shown.text != null && field.text != shown.text)
            {
                shown.text = field.text.Length > maxLength ? field.text.Substring(0, maxLength) : field.text;
                return shown.text;
            }
            field.text = shown.text = text;
            return text;
        }

        private static Transform Child(Transform parent, string name)
        {
            Transform child = parent.Find(name);
            if (child == null)
            {
                child = new GameObject(name).transform;
                child.SetParent(parent, false);
            }
            return child;
        }
    }

    /// <summary>One immediate-mode button: a click is kept until the next OnGUI pass reads it.</summary>
    internal class ImmediateGuiButton : MonoBehaviour, IPointerClickHandler
    {
        internal bool pressed;

        public void OnPointerClick(PointerEventData eventData)
        {
            pressed = true;
        }
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>The text an immediate-mode text field was last given or gave.</summary>
    internal class ImmediateGuiTextField : MonoBehaviour
    {
        internal string text;
    }
}
