// Stand-in for Unity's immediate-mode GUI (OnGUI, GUI.Button, GUILayout.Button): each button drawn stands as an object "GUI/<text>" under its behaviour, pressed by the console's click.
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
    }

    public static partial class GUILayout
    {
        public static bool Button(string text)
        {
            return StandIn.ImmediateGui.Button(text);
        }
    }
}

namespace UnityEngine.StandIn
{
    internal static class ImmediateGui
    {
        private static MonoBehaviour s_Current;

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
