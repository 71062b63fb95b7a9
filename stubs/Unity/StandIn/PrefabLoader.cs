// Stand-in for Unity's prefab and asset files: builds prefab assets from <Name>.prefab.json and ScriptableObjects from <Name>.asset.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Prefab: { "name", "active", "tag", "layer", "components": [ { "type": "Full.Type.Name", "enabled", "fields": { } } ], "children": [ ] }.
    /// A field value is a JSON literal/array/object (as JsonUtility reads it), { "ref": "Child/Path" } for an object of the
    /// same prefab ("" is the root; gives the GameObject, its Transform, or its first component of the field's type),
    /// { "vertices": [ ], "triangles": [ ] } for a Mesh's data, { "prefab": "Path" } for another resource (a prefab, asset or placeholder loaded with Resources.Load), and for a
    /// UnityEvent an array of { "ref": "Child/Path", "method": "Name" } persistent listeners ("argument": a fixed value
    /// for a one-parameter method; "type": the full name of the component whose method it is, where several have it). Fields are found by name
    /// (any access), else properties with a setter (Transform: localPosition, localEulerAngles, sizeDelta...).
    /// Asset: { "type": "Full.Type.Name", "fields": { } } gives a ScriptableObject.
    /// </summary>
    internal static partial class PrefabLoader
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        public static GameObject LoadPrefab(string file)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                bool wasBuilding = Player.BuildingAsset;
                Player.BuildingAsset = true;
                try
                {
                    List<KeyValuePair<Component, JsonElement>> pending = new List<KeyValuePair<Component, JsonElement>>();
                    GameObject root = Build(doc.RootElement, null, pending, file);
                    if (root.m_Name.Length == 0) root.m_Name = Path.GetFileName(file).Replace(".prefab.json", "");
                    foreach (KeyValuePair<Component, JsonElement> p in pending) Assign(p.Key, p.Value, root, file);
                    return root;
                }
                finally
                {
                    Player.BuildingAsset = wasBuilding;
                }
            }
        }

        public static Object LoadAsset(string file)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                JsonElement e = doc.RootElement;
                Type type = e.TryGetProperty("type", out JsonElement t) ? FindType(t.GetString()) : null;
                if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    Debug.LogError("[Resources] " + file + ": no ScriptableObject type '" + (t.ValueKind == JsonValueKind.String ? t.GetString() : "") + "'");
                    return null;
                }
                ScriptableObject so = (ScriptableObject)Cloner.NewObject(type);
                so.name = Path.GetFileName(file).Replace(".asset.json", "");
                if (e.TryGetProperty("fields", out JsonElement fields)) SetMembers(so, fields, null, file);
                so.SendCreate();
                return so;
            }
        }

        private static GameObject Build(JsonElement e, Transform parent, List<KeyValuePair<Component, JsonElement>> pending, string file)
        {
            string name = e.TryGetProperty("name", out JsonElement n) ? n.GetString() : "";
            GameObject go = new GameObject(name);
            if (parent != null) go.m_Transform.SetParent(parent, false);
            if (e.TryGetProperty("active", out JsonElement a)) go.m_ActiveSelf = a.ValueKind != JsonValueKind.False;
            if (e.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
            if (e.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.ValueKind == JsonValueKind.Number ? layer.GetInt32() : LayerMask.NameToLayer(layer.GetString());
            if (e.TryGetProperty("components", out JsonElement comps))
            {
                HashSet<Component> claimed = new HashSet<Component>();
                foreach (JsonElement c in comps.EnumerateArray())
                {
                    string typeName = c.TryGetProperty("type", out JsonElement tn) ? tn.GetString() : null;
                    Type type = FindType(typeName);
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        Debug.LogError("[Resources] " + file + ": unknown component type '" + typeName + "' on " + name);
                        continue;
                    }
                    Component comp = null;
                    foreach (Component existing in go.m_Components)
                    {
                        if (existing.GetType() == type && !claimed.Contains(existing) && !(existing is Transform)) comp = existing;
                    }
                    if (comp == null) comp = go.AddComponent(type) ?? go.GetComponent(type);
                    if (comp == null) continue;
                    claimed.Add(comp);
                    if (comp is Behaviour b && c.TryGetProperty("enabled", out JsonElement en)) b.m_Enabled = en.ValueKind != JsonValueKind.False;
                    if (c.TryGetProperty("fields", out JsonElement fields)) pending.Add(new KeyValuePair<Component, JsonElement>(comp, fields));
                }
            }
            if (e.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement child in children.EnumerateArray()) Build(child, go.m_Transform, pending, file);
            }
            return go;
        }

        private static void Assign(Component comp, JsonElement fields, GameObject root, string file)
        {
            SetMembers(comp, fields, root, file);
        }

        internal static void SetMembers(object target, JsonElement fields, GameObject root, string file)
        {
            Type type = target.GetType();
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                JsonReader.Resolver resolver = (JsonElement e, Type t, out object value) => Resolve(e, t, root, file, out value);
                FieldInfo f = FindField(type, p.Name);
                if (f != null)
                {
                    f.SetValue(target, JsonReader.ReadValue(p.Value, f.FieldType, f.GetValue(target), resolver));
                    continue;
                }
                PropertyInfo prop = type.GetProperty(p.Name, Members);
                if (prop != null && prop.CanWrite && prop.GetIndexParameters().Length == 0)
                {
                    prop.SetValue(target, JsonReader.ReadValue(p.Value, prop.PropertyType, prop.CanRead ? prop.GetValue(target) : null, resolver));
                    continue;
                }
                Debug.LogWarning("[Resources] " + file + ": " + type.Name + " has no field '" + p.Name + "'");
            }
        }

        private static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
                if (f != null && !f.IsInitOnly && !f.IsLiteral) return f;
            }
            return null;
        }

        private static bool Resolve(JsonElement e, Type type, GameObject root, string file, out object value)
        {
            value = null;
            if (typeof(UnityEventBase).IsAssignableFrom(type) && e.ValueKind == JsonValueKind.Array && root != null)
            {
                UnityEventBase ev = (UnityEventBase)Cloner.New(type);
                foreach (JsonElement l in e.EnumerateArray())
                {
                    if (l.TryGetProperty("argument", out JsonElement argument))
                    {
                        ArgumentListener(ev, l, argument, root, file);
                        continue;
                    }
                    Delegate d = Listener(ev, l, root, file);
                    if (d != null) ev.AddPersistent(d);
                }
                value = ev;
                return true;
            }
            if (e.ValueKind != JsonValueKind.Object) return false;
            if (e.TryGetProperty("ref", out JsonElement r) && root != null)
            {
                GameObject go = FindRef(root, r.GetString());
                if (go == null) Debug.LogError("[Resources] " + file + ": no object at '" + r.GetString() + "'");
                value = go == null ? null : type.IsAssignableFrom(typeof(GameObject)) ? go : (object)go.GetComponent(type);
                return true;
            }
            if (type == typeof(Mesh) && e.TryGetProperty("vertices", out JsonElement vertices))
            {
                value = new Mesh
                {
                    vertices = (Vector3[])JsonReader.ReadValue(vertices, typeof(Vector3[]), null, null),
                    triangles = e.TryGetProperty("triangles", out JsonElement tris) ? (int[])JsonReader.ReadValue(tris, typeof(int[]), null, null) : new int[0]
                };
                return true;
            }
            if (e.TryGetProperty("prefab", out JsonElement pf))
            {
                string path = pf.GetString() ?? "";
                if (path.StartsWith("Resources/", StringComparison.Ordinal)) path = path.Substring("Resources/".Length);
                value = Resources.Load(path, typeof(Object).IsAssignableFrom(type) ? type : typeof(Object));
                if (value == null) Debug.LogError("[Resources] " + file + ": no resource '" + path + "' of type " + type.Name);
                return true;
            }
            return false;
        }

        private static GameObject FindRef(GameObject root, string path)
        {
            if (string.IsNullOrEmpty(path) || path == ".") return root;
            Transform t = root.m_Transform.Find(path);
            return t == null ? null : t.m_GameObject;
        }

        private static Delegate Listener(UnityEventBase ev, JsonElement l, GameObject root, string file)
        {
            string path = l.TryGetProperty("ref", out JsonElement r) ? r.GetString() : "";
            string method = l.TryGetProperty("method", out JsonElement m) ? m.GetString() : null;
            GameObject go = FindRef(root, path);
            Type listenerType = ev.ListenerType;
            int args = listenerType.GetMethod("Invoke").GetParameters().Length;
            string component = l.TryGetProperty("type", out JsonElement ct) ? ct.GetString() : null;
            if (go != null && method != null)
            {
                foreach (Component c in go.m_Components)
                {
                    if (component != null && c.GetType().FullName != component) continue;
                    MethodInfo mi = c.GetType().GetMethod(method, Members, null, listenerType.GetMethod("Invoke").GetParameters().ConvertAll(), null);
                    if (mi != null && mi.GetParameters().Length == args) return Delegate.CreateDelegate(listenerType, c, mi);
                }
            }
            Debug.LogError("[Resources] " + file + ": no method '" + method + "' at '" + path + "'");
            return null;
        }

        /// <summary>A listener wired with a fixed argument: a one-parameter method of the argument's kind, called with it.</summary>
        private static void ArgumentListener(UnityEventBase ev, JsonElement l, JsonElement argument, GameObject root, string file)
        {
            string path = l.TryGetProperty("ref", out JsonElement r) ? r.GetString() : "";
            string method = l.TryGetProperty("method", out JsonElement m) ? m.GetString() : null;
            GameObject go = FindRef(root, path);
            foreach (Component c in go != null ? go.m_Components : new List<Component>())
            {
                foreach (MethodInfo mi in c.GetType().GetMethods(Members))
                {
                    ParameterInfo[] parameters = mi.GetParameters();
                    if (mi.Name != method || parameters.Length != 1) continue;
                    object value = JsonReader.ReadValue(argument, parameters[0].ParameterType, null, null);
                    Type action = System.Linq.Expressions.Expression.GetActionType(parameters[0].ParameterType);
                    ev.m_PersistentWithArgument.Add(new KeyValuePair<Delegate, object>(Delegate.CreateDelegate(action, c, mi), value));
                    return;
                }
            }
            Debug.LogError("[Resources] " + file + ": no one-parameter method '" + method + "' at '" + path + "'");
        }

        private static Type[] ConvertAll(this ParameterInfo[] parameters) => Array.ConvertAll(parameters, p => p.ParameterType);

        /// <summary>A type by full name in the loaded assemblies (and those they reference).</summary>
        public static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_Types)
            {
                if (s_Types.TryGetValue(name, out Type cached)) return cached;
            }
            Type found = Type.GetType(name, false);
            if (found == null)
            {
                RuntimeInitializer.LoadReferences();
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    found = a.GetType(name, false);
                    if (found != null) break;
                }
            }
            if (found != null)
            {
                lock (s_Types) s_Types[name] = found;
            }
            return found;
        }
    }
}
