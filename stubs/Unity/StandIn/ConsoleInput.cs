// Stand-in for the pointer and keyboard: the click, type, scroll, key and mouse commands of the console and what show prints of UI objects and playing audio sources (not Unity API).
using System;
using System.IO;
using System.Text;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    public static partial class Player
    {
        /// <summary>Other stand-in areas add what show prints of their components (appended to the object's line).</summary>
        public static event Action<GameObject, StringBuilder> Describing;

        /// <summary>Frames run after click and type so that responses appear.</summary>
        public const int FramesAfterInput = 5;

        private static partial bool InputCommand(string verb, string rest, TextWriter writer)
        {
            switch (verb)
            {
                case "click":
                {
                    // click PATH [SECONDS]: a trailing number after a path holds the pointer down that long
                    float hold = 0f;
                    int cut = rest.LastIndexOf(' ');
                    if (FindPath(rest) == null && cut > 0 && FindPath(rest.Substring(0, cut)) != null
                        && float.TryParse(rest.Substring(cut + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out hold))
                    {
                        rest = rest.Substring(0, cut);
                    }
                    GameObject go = ActiveAt(rest, writer);
                    if (go == null) return true;
                    if (!TakesPointer(go))
                    {
                        writer.WriteLine("error: '" + rest + "' does not take clicks (a CanvasGroup above blocks raycasts)");
                        return true;
                    }
                    Click(go, hold);
                    RunUntilSettled();
                    return true;
                }
                case "type":
                {
                    string path = null, text = null;
                    int cut = rest.Length;
                    if (FindPath(rest) != null)
                    {
                        path = rest;
                        text = "";
                    }
                    while (path == null && cut > 0 && (cut = rest.LastIndexOf(' ', cut - 1)) > 0)
                    {
                        Transform t = FindPath(rest.Substring(0, cut));
                        if (t != null)
                        {
                            path = rest.Substring(0, cut);
                            text = rest.Substring(cut + 1);
                            break;
                        }
                    }
                    if (path == null)
                    {
                        writer.WriteLine("error: type PATH TEXT: no object at the start of '" + rest + "'");
                        return true;
                    }
                    GameObject go = ActiveAt(path, writer);
                    if (go == null) return true;
                    if (!Type(go, text)) writer.WriteLine("error: no input field at '" + path + "'");
                    RunUntilSettled();
                    return true;
                }
                case "key":
                {
                    string[] parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    float seconds = 0f;
                    if (parts.Length == 0 || !Enum.TryParse(parts[0], true, out KeyCode key) || key == KeyCode.None
                        || (parts.Length > 1 && !float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds)))
                    {
                        writer.WriteLine("error: key KEY [SECONDS] (a KeyCode name such as F6 or UpArrow)");
                        return true;
                    }
                    PressKey(key, seconds);
                    Run(seconds);
                    RunUntilSettled();
                    return true;
                }
                case "mouse":
                {
                    string[] parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    float[] values = new float[3];
                    for (int i = 0; i < parts.Length && i < 3; i++)
                    {
                        if (!float.TryParse(parts[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out values[i])) parts = new string[0];
                    }
                    if (parts.Length < 2 || parts.Length > 3)
                    {
                        writer.WriteLine("error: mouse X Y [SECONDS]");
                        return true;
                    }
                    PressMouse(new Vector2(values[0], values[1]), values[2]);
                    Run(values[2]);
                    RunUntilSettled();
                    return true;
                }
                case "scroll":
                {
                    int cut = rest.LastIndexOf(' ');
                    if (cut <= 0 || !float.TryParse(rest.Substring(cut + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float value))
                    {
                        writer.WriteLine("error: scroll PATH VALUE");
                        return true;
                    }
                    GameObject go = ActiveAt(rest.Substring(0, cut), writer);
                    if (go == null) return true;
                    Scrollbar bar = go.GetComponent<Scrollbar>();
                    if (bar == null)
                    {
                        writer.WriteLine("error: no scroll bar at '" + rest.Substring(0, cut) + "'");
                        return true;
                    }
                    SynchronizationScope(() => bar.value = value);
                    RunUntilSettled();
                    return true;
                }
                default:
                    return false;
            }
        }

        private static GameObject ActiveAt(string path, TextWriter writer)
        {
            Transform t = FindPath(path);
            if (t == null)
            {
                writer.WriteLine("error: no object at '" + path + "'");
                return null;
            }
            if (!t.m_GameObject.activeInHierarchy)
            {
                writer.WriteLine("error: '" + path + "' is not active");
                return null;
            }
            return t.m_GameObject;
        }

        /// <summary>A few frames, then more (up to 3 s of real time) while web requests, outside work or await continuations are pending.</summary>
        private static void RunUntilSettled()
        {
            for (int i = 0; i < FramesAfterInput; i++) Step();
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            while (Busy && watch.Elapsed.TotalSeconds < 3) Step();
            for (int i = 0; i < FramesAfterInput; i++) Step();
        }

        /// <summary>False when a CanvasGroup on the object or above it (up to one that ignores its parents) blocks raycasts.</summary>
        private static bool TakesPointer(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g == null || !g.enabled) continue;
                if (!g.blocksRaycasts) return false;
                if (g.ignoreParentGroups) break;
            }
            return true;
        }

        /// <summary>Presses the object as a user would: pointer enter, down, up and click to its handlers (Button.onClick, Toggle...); holdSeconds of frames run between down and up.</summary>
        public static void Click(GameObject go, float holdSeconds = 0f)
        {
            PointerEventData data = null;
            GameObject click = null;
            SynchronizationScope(() =>
            {
                // Unlike a real press through Unity's input module, the event reports the screen
                // origin as its position rather than a point over the object, and its click count
                // stays 1 even when clicks come in quick succession, where Unity would count them
                // up.
                data = new PointerEventData(EventSystem.current)
                {
                    button = PointerEventData.InputButton.Left,
                    pointerId = -1,
                    clickCount = 1,
                    clickTime = Time.unscaledTime,
                    position = Vector2.zero,
                    pressPosition = Vector2.zero,
                    eligibleForClick = true
                };
                data.pointerCurrentRaycast = new RaycastResult { gameObject = go };
                data.pointerPressRaycast = data.pointerCurrentRaycast;
                data.pointerEnter = go;
                data.hovered.Add(go);
                ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
                // Unlike Unity's input module, nothing here clears the current selection when a
                // different object is pressed, and no drag handler gets the
                // initialize-potential-drag event.
                GameObject down = ExecuteEvents.GetEventHandler<IPointerDownHandler>(go);
                click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
                data.pointerPress = down ?? click;
                data.rawPointerPress = go;
                if (down != null) ExecuteEvents.Execute(down, data, ExecuteEvents.pointerDownHandler);
            });
            if (holdSeconds > 0f) Run(holdSeconds);
            SynchronizationScope(() =>
            {
                GameObject up = ExecuteEvents.GetEventHandler<IPointerUpHandler>(go);
                if (up != null) ExecuteEvents.Execute(up, data, ExecuteEvents.pointerUpHandler);
                if (click != null)
                {
                    data.pointerClick = click;
                    ExecuteEvents.Execute(click, data, ExecuteEvents.pointerClickHandler);
                }
            });
        }

        /// <summary>Enters text into the input field on the object as a user would (text, then Enter); false when there is none.</summary>
        public static bool Type(GameObject go, string text)
        {
            TMP_InputField tmp = go.GetComponent<TMP_InputField>();
            InputField legacy = go.GetComponent<InputField>();
            if (tmp == null && legacy == null) return false;
            SynchronizationScope(() =>
            {
                if (tmp != null) tmp.TypeAndSubmit(text ?? "");
                else legacy.TypeAndSubmit(text ?? "");
            });
            return true;
        }

        private static void SynchronizationScope(Action action)
        {
            System.Threading.SynchronizationContext previous = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(SyncContext);
            try
            {
                action();
            }
            catch (Exception e)
            {
                ReportException(e);
            }
            finally
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        static partial void Describe(GameObject go, StringBuilder line)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c == null || (c is Behaviour b && !b.enabled)) continue;
                switch (c)
                {
                    case Text t:
                        line.Append(" \"").Append(Escape(t.text)).Append('"');
                        break;
                    case TMP_Text t:
                        line.Append(" \"").Append(Escape(t.text)).Append('"');
                        break;
                    case InputField f:
                        line.Append(" [input \"").Append(Escape(f.text)).Append('"').Append(f.IsInteractable() ? "" : ", disabled").Append(']');
                        break;
                    case TMP_InputField f:
                        bool masked = f.contentType == TMP_InputField.ContentType.Password || f.contentType == TMP_InputField.ContentType.Pin;
                        line.Append(" [input \"").Append(Escape(masked ? new string(f.asteriskChar, f.text.Length) : f.text)).Append('"').Append(f.IsInteractable() ? "" : ", disabled").Append(']');
                        break;
                    case Button button:
                        line.Append(button.IsInteractable() ? " [button" : " [button, disabled");
                        // the animation its normal state plays, where it is not the Normal one
                        line.Append(button.animator != null && button.animationTriggers.normalTrigger != "Normal" ? ", looks " + button.animationTriggers.normalTrigger + "]" : "]");
                        break;
                    case Toggle toggle:
                        line.Append(toggle.isOn ? " [toggle on" : " [toggle off").Append(toggle.IsInteractable() ? "]" : ", disabled]");
                        break;
                    case Scrollbar bar:
                        line.Append(" [scrollbar ").Append(bar.value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)).Append(']');
                        break;
                    case Slider slider:
                        line.Append(" [slider ").Append(slider.value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)).Append(slider.IsInteractable() ? "]" : ", disabled]");
                        break;
                    case Dropdown dropdown:
                        line.Append(" [dropdown ").Append(dropdown.value).Append(dropdown.IsInteractable() ? "]" : ", disabled]");
                        break;
                    case TMP_Dropdown dropdown:
                        line.Append(" [dropdown ").Append(dropdown.value).Append(dropdown.IsInteractable() ? "]" : ", disabled]");
                        break;
                    case AudioSource source:
                        if (source.isPlaying) line.Append(" [playing ").Append(source.clip != null ? source.clip.name : "").Append(']');
                        break;
                }
            }
            Describing?.Invoke(go, line);
        }

        private static string Escape(string s) => (s ?? "").Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "").Replace("\"", "\\\"");
    }
}
