// Stand-in for the input devices: typed commands (show, click, type, scroll, key, mouse, wait, quit) driving the scene (not Unity API).
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace UnityEngine.StandIn
{
    public static partial class Player
    {
        /// <summary>The input-device stand-in: typed commands, one a line, until quit, end of input or the app's own quit; then Application.Quit.</summary>
        public static void Console(TextReader reader, TextWriter writer)
        {
            Run(FrameTime * 3);
            string line;
            while (!Application.HasQuit && (line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                if (line == "quit") break;
                try
                {
                    Command(line, writer);
                }
                catch (Exception e)
                {
                    writer.WriteLine("error: " + e.Message);
                }
                writer.Flush();
            }
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(SyncContext);
            try
            {
                if (!Application.HasQuit) Application.Quit();
            }
            catch (Exception e)
            {
                ReportException(e);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            writer.Flush();
        }

        /// <summary>Runs one typed command and a few frames after it so that responses appear.</summary>
        public static void Command(string line, TextWriter writer)
        {
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "show":
                    Show(rest, writer);
                    return;
                case "wait":
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) || seconds < 0f)
                    {
                        writer.WriteLine("error: wait SECONDS");
                        return;
                    }
                    RunUntil(() => false, seconds);
                    return;
                default:
                    if (!InputCommand(verb, rest, writer)) writer.WriteLine("error: unknown command '" + verb + "' (show [PATH], click PATH [SECONDS], type PATH TEXT, scroll PATH VALUE, key KEY [SECONDS], mouse X Y [SECONDS], wait SECONDS, quit)");
                    return;
            }
        }

        private static void Show(string path, TextWriter writer)
        {
            if (path.Length == 0)
            {
                foreach (Transform root in s_Roots.ToArray())
                {
                    if (Object.IsAlive(root) && root.m_GameObject.m_ActiveSelf) ShowTree(root, 0, writer);
                }
                return;
            }
            Transform t = FindPath(path);
            if (t == null || !t.m_GameObject.activeInHierarchy)
            {
                writer.WriteLine("error: no active object at '" + path + "'");
                return;
            }
            ShowTree(t, 0, writer);
        }

        private static void ShowTree(Transform t, int depth, TextWriter writer)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(' ', depth * 2).Append(t.m_GameObject.m_Name);
            Describe(t.m_GameObject, sb);
            writer.WriteLine(sb.ToString());
            foreach (Transform child in t.m_Children.ToArray())
            {
                if (Object.IsAlive(child) && child.m_GameObject.m_ActiveSelf) ShowTree(child, depth + 1, writer);
            }
        }

        static partial void Describe(GameObject go, StringBuilder line);

        private static partial bool InputCommand(string verb, string rest, TextWriter writer);
    }
}
