// Stand-in for UnityEngine's Resources (JSON resource files), JsonUtility, PlayerPrefs (a JSON file) and TextAsset (Unity is not on this machine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string m_text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_text = text ?? ""; }
        public string text => m_text;
        public override string ToString() => m_text;
    }

    /// <summary>
    /// Only Load exists in this stub, while Unity's Resources also offers LoadAll, LoadAsync and
    /// UnloadAsset, among others.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        internal static void ClearCache() => s_cache.Clear();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
        {
            var t = systemTypeInstance ?? typeof(Object);
            var asset = LoadAsset(path, t);
            return Pick(asset, t);
        }
        internal static Object Pick(Object asset, Type t)
        {
            if (!Object.IsAlive(asset)) return null;
            if (t.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject g && typeof(Component).IsAssignableFrom(t)) return g.GetComponent(t);
            if (asset is GameObject g2 && t.IsInterface) return g2.GetComponent(t);
            return null;
        }

        static string FindFile(string path)
        {
            // Resources are found here only as .json files under the host's resources folder, with
            // a case-insensitive name match as a fallback. Unity's Resources.Load finds any
            // imported asset under a Resources folder, whatever its file type.
            var f = Path.Combine(StandIn.Host.ResourcesFolder, path + ".json");
            if (File.Exists(f)) return f;
            // case-insensitive fallback
            var dir = Path.GetDirectoryName(f); var name = Path.GetFileName(f);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).FirstOrDefault(x => string.Equals(Path.GetFileName(x), name, StringComparison.OrdinalIgnoreCase));
        }

        static Object LoadAsset(string path, Type t)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = path.Replace('\\', '/').Trim('/');
            if (s_cache.TryGetValue(path, out var cached) && Object.IsAlive(cached) && (Pick(cached, t) != null || !(cached is TextAsset))) return cached;
            var file = FindFile(path);
            if (file == null) return null;
            var text = File.ReadAllText(file);
            if (t == typeof(TextAsset)) return s_cache[path] = new TextAsset(text) { name = Path.GetFileNameWithoutExtension(file) };
            JsonDocument doc;
            try { doc = JsonDocument.Parse(text, ResourceLoader.Options); }
            catch (JsonException e) { Debug.LogError($"Resources: {file}: {e.Message}"); return null; }
            var rootEl = doc.RootElement;
            string name = Path.GetFileNameWithoutExtension(file);
            bool prefab = rootEl.ValueKind == JsonValueKind.Object && (rootEl.TryGetProperty("components", out _) || rootEl.TryGetProperty("children", out _))
                || typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject);
            try
            {
                if (prefab) return ResourceLoader.LoadPrefab(rootEl, name, path, s_cache);
                Type dt = t;
                if (rootEl.ValueKind == JsonValueKind.Object && rootEl.TryGetProperty("type", out var te) && te.ValueKind == JsonValueKind.String && SerialUtil.FindType(te.GetString()) is Type tt && typeof(ScriptableObject).IsAssignableFrom(tt)) dt = tt;
                if (!typeof(ScriptableObject).IsAssignableFrom(dt) || dt.IsAbstract) return s_cache[path] = new TextAsset(text) { name = name };
                return ResourceLoader.LoadData(rootEl, dt, name, path, s_cache);
            }
            catch (Exception e) { Debug.LogError($"Resources: loading {path}: {e}"); return null; }
        }
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>Builds prefab assets and data assets from the JSON resource files (format in the spec).</summary>
    internal static class ResourceLoader
    {
        internal static readonly JsonDocumentOptions Options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        class Ctx
        {
            public GameObject root; public string path;
            public readonly HashSet<(object, string)> set = new HashSet<(object, string)>(new PairCmp());
            public readonly List<(object target, JsonElement fields)> pending = new List<(object, JsonElement)>();
        }
        class PairCmp : IEqualityComparer<(object, string)>
        {
            public bool Equals((object, string) a, (object, string) b) => ReferenceEquals(a.Item1, b.Item1) && a.Item2 == b.Item2;
            public int GetHashCode((object, string) a) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(a.Item1) ^ a.Item2.GetHashCode();
        }

        internal static GameObject LoadPrefab(JsonElement el, string name, string path, Dictionary<string, Object> cache)
        {
            var ctx = new Ctx { path = path };
            var root = Build(el, name, null, ctx);
            ctx.root = root;
            cache[path] = root; // before fields: self/cyclic "resource" refs resolve to this object
            foreach (var (target, fields) in ctx.pending) ApplyFields(target, fields, ctx);
            foreach (var c in root.GetComponentsInChildren<Component>(true)) Placeholders(c, ctx, 0);
            return root;
        }

        internal static ScriptableObject LoadData(JsonElement el, Type t, string name, string path, Dictionary<string, Object> cache)
        {
            var so = (ScriptableObject)SerialUtil.NewInstance(t);
            so.name = name;
            cache[path] = so;
            var ctx = new Ctx { path = path };
            if (el.ValueKind == JsonValueKind.Object) ApplyFields(so, el, ctx);
            Placeholders(so, ctx, 0);
            Engine.SendByName(so, "Awake", null);
            Engine.SendByName(so, "OnEnable", null);
            return so;
        }

        static GameObject Build(JsonElement el, string defName, Transform parent, Ctx ctx)
        {
            string name = Str(el, "name") ?? defName;
            bool rect = el.TryGetProperty("components", out var comps) && comps.ValueKind == JsonValueKind.Array &&
                        comps.EnumerateArray().Any(c => Str(c, "type") == "RectTransform" || Str(c, "type") == "UnityEngine.RectTransform");
            var go = new GameObject(name, false, rect);
            go.tag = Str(el, "tag") ?? "Untagged";
            if (el.TryGetProperty("active", out var a) && a.ValueKind == JsonValueKind.False) go.m_activeSelf = false;
            if (el.TryGetProperty("layer", out var ly) && ly.ValueKind == JsonValueKind.Number) go.layer = ly.GetInt32();
            var t = go.transform;
            if (parent != null) { t.m_parent = parent; parent.m_children.Add(t); }
            if (el.TryGetProperty("position", out var p)) t.localPosition = (Vector3)Convert(p, typeof(Vector3), ctx);
            if (el.TryGetProperty("rotation", out var r)) t.localRotation = (Quaternion)Convert(r, typeof(Quaternion), ctx);
            if (el.TryGetProperty("scale", out var s)) t.localScale = (Vector3)Convert(s, typeof(Vector3), ctx, Vector3.one);
            if (comps.ValueKind == JsonValueKind.Array)
                foreach (var c in comps.EnumerateArray())
                {
                    var tn = Str(c, "type");
                    var ct = SerialUtil.FindType(tn);
                    if (ct == null || !typeof(Component).IsAssignableFrom(ct)) { Debug.LogError($"Resources {ctx.path}: unknown component type '{tn}'"); continue; }
                    Component comp = ct.IsAssignableFrom(go.transform.GetType()) ? go.transform : AddSilently(go, ct);
                    if (c.TryGetProperty("fields", out var f) && f.ValueKind == JsonValueKind.Object) ctx.pending.Add((comp, f));
                }
            foreach (var c in go.m_components.ToArray())
                foreach (RequireComponent rc in c.GetType().GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                        if (req != null && !req.IsAbstract && go.GetComponent(req) == null && req != typeof(RectTransform)) AddSilently(go, req);
            if (el.TryGetProperty("children", out var ch) && ch.ValueKind == JsonValueKind.Array)
                foreach (var c in ch.EnumerateArray()) Build(c, "GameObject", t, ctx);
            return go;
        }

        static Component AddSilently(GameObject go, Type t)
        {
            var c = (Component)SerialUtil.NewInstance(t);
            go.Attach(c);
            return c;
        }

        static string Str(JsonElement e, string key) => e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

        /// <summary>
        /// Any non-static field matches a JSON key here, including private fields without
        /// SerializeField and fields marked NonSerialized, and writable properties are tried last.
        /// Unity's serializer fills only public or SerializeField fields and not properties.
        /// </summary>
        static (FieldInfo, PropertyInfo) Member(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                var f = t.GetField(name, Any);
                if (f != null && !f.IsStatic) return (f, null);
            }
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Any))
                    if (f.GetCustomAttributes<Serialization.FormerlySerializedAsAttribute>().Any(a => a.oldName == name)) return (f, null);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                var p = t.GetProperty(name, Any);
                if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) return (null, p);
            }
            return (null, null);
        }

        static void ApplyFields(object target, JsonElement fields, Ctx ctx)
        {
            foreach (var prop in fields.EnumerateObject())
            {
                if (prop.Name == "type" && target is ScriptableObject) continue; // picks the data asset's class
                var (f, p) = Member(target.GetType(), prop.Name);
                if (f == null && p == null) { Debug.LogWarning($"Resources {ctx.path}: {target.GetType().Name} has no field '{prop.Name}'"); continue; }
                var ft = f?.FieldType ?? p.PropertyType;
                object cur = f != null ? f.GetValue(target) : null;
                object v;
                try { v = Convert(prop.Value, ft, ctx, cur); }
                catch (Exception e) { Debug.LogError($"Resources {ctx.path}: field '{prop.Name}': {e.Message}"); continue; }
                if (f != null) f.SetValue(target, v); else p.SetValue(target, v);
                if (f != null) ctx.set.Add((target, f.Name));
            }
        }

        static float F(JsonElement e) => e.ValueKind == JsonValueKind.Number ? e.GetSingle() : e.ValueKind == JsonValueKind.String ? float.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.ValueKind == JsonValueKind.True ? 1 : 0;
        static float[] Nums(JsonElement e, params string[] keys)
        {
            if (e.ValueKind == JsonValueKind.Array) return e.EnumerateArray().Select(F).ToArray();
            if (e.ValueKind == JsonValueKind.Object) return keys.Select(k => e.TryGetProperty(k, out var v) ? F(v) : float.NaN).ToArray();
            if (e.ValueKind == JsonValueKind.Number) return new[] { F(e) };
            return new float[0];
        }
        static float At(float[] a, int i, float d) => i < a.Length && !float.IsNaN(a[i]) ? a[i] : d;

        static object Convert(JsonElement e, Type t, Ctx ctx, object current = null)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (Nullable.GetUnderlyingType(t) is Type nt) return Convert(e, nt, ctx);
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0 || e.ValueKind == JsonValueKind.String && bool.Parse(e.GetString());
            if (t.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.String) return Enum.Parse(t, e.GetString().Replace('|', ','), true);
                return Enum.ToObject(t, e.GetInt64());
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                if (e.ValueKind == JsonValueKind.String) return System.Convert.ChangeType(e.GetString(), t, CultureInfo.InvariantCulture);
                if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) return System.Convert.ChangeType(e.ValueKind == JsonValueKind.True ? 1 : 0, t);
                return System.Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
            }
            if (t == typeof(Vector2)) { var n = Nums(e, "x", "y"); return new Vector2(At(n, 0, 0), At(n, 1, 0)); }
            if (t == typeof(Vector3)) { var d = current is Vector3 c3 ? c3 : Vector3.zero; var n = Nums(e, "x", "y", "z"); return new Vector3(At(n, 0, d.x), At(n, 1, d.y), At(n, 2, n.Length == 2 ? (current is Vector3 ? d.z : 0) : d.z)); }
            if (t == typeof(Quaternion))
            {
                var n = Nums(e, "x", "y", "z", "w");
                if (n.Length == 4 && (e.ValueKind == JsonValueKind.Object || false)) return new Quaternion(n[0], n[1], n[2], n[3]);
                if (n.Length == 4) return new Quaternion(n[0], n[1], n[2], n[3]);
                return Quaternion.Euler(At(n, 0, 0), At(n, 1, 0), At(n, 2, 0));
            }
            if (t == typeof(Color) || t == typeof(Color32))
            {
                Color col;
                if (e.ValueKind == JsonValueKind.String) Color.TryParseHex(e.GetString(), out col);
                else { var n = Nums(e, "r", "g", "b", "a"); col = new Color(At(n, 0, 0), At(n, 1, 0), At(n, 2, 0), At(n, 3, 1)); if (t == typeof(Color32) && n.Any(x => x > 1)) col /= 255f; }
                return t == typeof(Color) ? (object)col : (Color32)col;
            }
            if (t == typeof(Rect)) { var n = Nums(e, "x", "y", "width", "height"); return new Rect(At(n, 0, 0), At(n, 1, 0), At(n, 2, 0), At(n, 3, 0)); }
            if (t == typeof(Bounds) && e.ValueKind == JsonValueKind.Object)
                return new Bounds(e.TryGetProperty("center", out var bc) ? (Vector3)Convert(bc, typeof(Vector3), ctx) : Vector3.zero, e.TryGetProperty("size", out var bs) ? (Vector3)Convert(bs, typeof(Vector3), ctx) : Vector3.zero);
            if (typeof(Object).IsAssignableFrom(t) || t.IsInterface) return Ref(e, t, ctx);
            if (t.IsArray)
            {
                var et = t.GetElementType();
                var items = e.ValueKind == JsonValueKind.Array ? e.EnumerateArray().ToArray() : new[] { e };
                var arr = Array.CreateInstance(et, items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(Convert(items[i], et, ctx), i);
                return arr;
            }
            if (t.IsGenericType && typeof(IList).IsAssignableFrom(t))
            {
                var et = t.GetGenericArguments()[0];
                var l = (IList)Activator.CreateInstance(t);
                if (e.ValueKind == JsonValueKind.Array) foreach (var i in e.EnumerateArray()) l.Add(Convert(i, et, ctx));
                return l;
            }
            // Dictionary fields are filled from resource files here, though Unity's serializer
            // does not store dictionaries.
            if (t.IsGenericType && typeof(IDictionary).IsAssignableFrom(t) && e.ValueKind == JsonValueKind.Object)
            {
                var ga = t.GetGenericArguments();
                var d = (IDictionary)Activator.CreateInstance(t);
                foreach (var p in e.EnumerateObject())
                    d[ga[0] == typeof(string) ? p.Name : ga[0].IsEnum ? Enum.Parse(ga[0], p.Name, true) : System.Convert.ChangeType(p.Name, ga[0], CultureInfo.InvariantCulture)] = Convert(p.Value, ga[1], ctx);
                return d;
            }
            if (e.ValueKind == JsonValueKind.Object)
            {
                var o = current ?? SerialUtil.NewInstance(t);
                ApplyFields(o, e, ctx);
                return o;
            }
            throw new FormatException($"cannot read {e.ValueKind} as {t.Name}");
        }

        static object Ref(JsonElement e, Type t, Ctx ctx)
        {
            if (e.ValueKind != JsonValueKind.Object) { Debug.LogWarning($"Resources {ctx.path}: expected {{\"ref\"}} or {{\"resource\"}} for a {t.Name}"); return null; }
            if (e.TryGetProperty("resource", out var res))
            {
                var rp = res.GetString();
                var want = t.IsInterface ? typeof(GameObject) : t;
                var asset = Resources.Load(rp, want);
                if (asset == null && t.IsInterface) asset = (Resources.Load(rp, typeof(GameObject)) as GameObject)?.GetComponent(t) as Object;
                else if (t.IsInterface && asset is GameObject g0) return g0.GetComponent(t);
                if (asset == null) Debug.LogWarning($"Resources {ctx.path}: resource '{rp}' has no {t.Name}");
                if (e.TryGetProperty("component", out var cn) && asset is GameObject g1) return g1.GetComponent(SerialUtil.FindType(cn.GetString()));
                return asset;
            }
            if (e.TryGetProperty("ref", out var rf))
            {
                if (ctx.root == null) { Debug.LogWarning($"Resources {ctx.path}: \"ref\" outside a prefab"); return null; }
                var tr = ctx.root.transform.Find(rf.GetString() ?? "");
                if (tr == null) { Debug.LogWarning($"Resources {ctx.path}: no child '{rf.GetString()}'"); return null; }
                Type ct = e.TryGetProperty("component", out var cn) ? SerialUtil.FindType(cn.GetString()) : t;
                if (ct == typeof(GameObject) || ct == typeof(Object)) return tr.gameObject;
                var c = tr.gameObject.GetComponent(ct);
                if (c == null) Debug.LogWarning($"Resources {ctx.path}: '{rf.GetString()}' has no {ct?.Name}");
                return c;
            }
            // neither: a blank asset (Sprite, AudioClip...) carrying the object's own fields
            if (!t.IsAbstract && !t.IsInterface && t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t))
            {
                var a = (Object)SerialUtil.NewInstance(t);
                ApplyFields(a, e, ctx);
                return a;
            }
            return null;
        }

        // ---- placeholders for serialized fields the file leaves unset ----
        static void Placeholders(object target, Ctx ctx, int depth)
        {
            var type = target.GetType();
            if (SerialUtil.IsStub(type) || depth > 3) return;
            foreach (var f in SerialUtil.SerializedFields(type))
            {
                if (ctx.set.Contains((target, f.Name))) { FillNested(f.GetValue(target), ctx, depth); continue; }
                var ft = f.FieldType; var cur = f.GetValue(target);
                if (cur is Object co && !Object.IsAlive(co)) cur = null;
                if (cur != null) { FillNested(cur, ctx, depth); continue; }
                // An unset field that holds a UnityEngine.Object gets a freshly made object here,
                // which is a new child GameObject or component for scene types and a new named
                // asset otherwise. Unity leaves an unassigned reference null. Strings, arrays,
                // lists and plain serializable classes get empty values, as in Unity.
                object v = null;
                if (ft == typeof(string)) v = "";
                else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                else if (SerialUtil.IsList(ft)) v = Activator.CreateInstance(ft);
                else if (typeof(Object).IsAssignableFrom(ft)) v = Placeholder(ft, f.Name, target, ctx, depth);
                else if (!ft.IsValueType && !ft.IsAbstract) { v = SerialUtil.NewInstance(ft); Placeholders(v, ctx, depth + 1); }
                if (v != null) f.SetValue(target, v);
            }
        }
        static void FillNested(object v, Ctx ctx, int depth)
        {
            if (v == null || v is Object || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return;
            if (v is IList l) { foreach (var i in l) if (i != null && !(i is Object) && !i.GetType().IsValueType) Placeholders(i, ctx, depth + 1); return; }
            if (!v.GetType().IsValueType && v.GetType().IsSerializable) Placeholders(v, ctx, depth + 1);
        }
        static Object Placeholder(Type ft, string fieldName, object owner, Ctx ctx, int depth)
        {
            if (ft.IsAbstract || ft == typeof(Object)) return null;
            string name = fieldName.TrimStart('_');
            if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
            {
                Transform parent = owner is Component oc ? oc.transform : null;
                bool rect = ft == typeof(RectTransform) || parent is RectTransform;
                var go = new GameObject(name, false, rect);
                if (parent != null) { go.transform.m_parent = parent; parent.m_children.Add(go.transform); }
                if (ft == typeof(GameObject)) return go;
                if (ft.IsAssignableFrom(go.transform.GetType())) return go.transform;
                var c = AddSilently(go, ft);
                Placeholders(c, ctx, depth + 1);
                return c;
            }
            try
            {
                var a = (Object)SerialUtil.NewInstance(ft);
                a.name = name;
                return a;
            }
            catch { return null; }
        }
    }
}

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
            var o = SerialUtil.NewInstance(type);
            FromJsonOverwrite(json, o);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true });
            if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON parse error: The document root must be an object.");
            Read(doc.RootElement, objectToOverwrite, 0);
        }

        static void Read(JsonElement e, object target, int depth)
        {
            var fields = SerialUtil.SerializedFields(target.GetType());
            foreach (var p in e.EnumerateObject())
            {
                var f = fields.FirstOrDefault(x => x.Name == p.Name);
                if (f == null) continue;
                try { f.SetValue(target, ReadValue(p.Value, f.FieldType, f.GetValue(target), depth)); } catch (Exception) { }
            }
        }
        static object ReadValue(JsonElement e, Type t, object cur, int depth)
        {
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : cur;
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True ? true : e.ValueKind == JsonValueKind.False ? false : e.ValueKind == JsonValueKind.Number ? e.GetDouble() != 0 : cur;
            if (t.IsEnum) return e.ValueKind == JsonValueKind.Number ? Enum.ToObject(t, e.GetInt64()) : e.ValueKind == JsonValueKind.String && Enum.TryParse(t, e.GetString(), out var ev) ? ev : cur;
            if (t.IsPrimitive) return e.ValueKind == JsonValueKind.Number ? System.Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture) : cur;
            if (typeof(Object).IsAssignableFrom(t)) return cur;
            if (t.IsArray)
            {
                if (e.ValueKind != JsonValueKind.Array) return cur;
                var items = e.EnumerateArray().ToArray(); var et = t.GetElementType();
                var a = Array.CreateInstance(et, items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(ReadValue(items[i], et, Default(et), depth + 1), i);
                return a;
            }
            if (SerialUtil.IsList(t))
            {
                if (e.ValueKind != JsonValueKind.Array) return cur;
                var et = t.GetGenericArguments()[0]; var l = (IList)Activator.CreateInstance(t);
                foreach (var i in e.EnumerateArray()) l.Add(ReadValue(i, et, Default(et), depth + 1));
                return l;
            }
            if (e.ValueKind == JsonValueKind.Object && depth < 10)
            {
                var o = SerialUtil.NewInstance(t);
                Read(e, o, depth + 1);
                return o;
            }
            return cur;
        }
        static object Default(Type t) => t.IsValueType ? Activator.CreateInstance(t) : t == typeof(string) ? "" : null;

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            foreach (var f in SerialUtil.SerializedFields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType, depth);
            }
            w.WriteEndObject();
        }
        static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (t.IsEnum) { w.WriteNumberValue(System.Convert.ToInt64(v)); return; }
            if (t == typeof(float)) { WriteFloat(w, (float)v); return; }
            if (t == typeof(double)) { w.WriteRawValue(((double)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(char)) { w.WriteNumberValue((char)v); return; }
            if (t.IsPrimitive) { w.WriteRawValue(System.Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject(); w.WriteNumber("instanceID", v is Object o && Object.IsAlive(o) ? o.GetInstanceID() : 0); w.WriteEndObject(); return;
            }
            if (t.IsArray || SerialUtil.IsList(t))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v is IList l) foreach (var i in l) WriteValue(w, i ?? Default(et) ?? (depth < 7 ? SerialUtil.NewInstance(et) : null), et, depth + 1);
                w.WriteEndArray(); return;
            }
            if (v == null) { if (depth < 7) v = SerialUtil.NewInstance(t); else { w.WriteStartObject(); w.WriteEndObject(); return; } }
            WriteObject(w, v, depth + 1);
        }
        static void WriteFloat(Utf8JsonWriter w, float f)
        {
            if (float.IsNaN(f) || float.IsInfinity(f)) { w.WriteNumberValue(0); return; }
            w.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture).Replace("E+", "e+").Replace("E-", "e-"));
        }
    }

    /// <summary>
    /// Only SetInt, SetString, the GetInt and GetString forms with a default, DeleteAll and Save
    /// exist here. Unity's PlayerPrefs also has SetFloat, GetFloat, HasKey, DeleteKey and getters
    /// without a default. Values from the file's floats section are kept and written back by Save,
    /// but they cannot be read or set through this class.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_prefs;
        static string FilePath => Path.Combine(StandIn.Host.DataFolder, "PlayerPrefs.json");
        internal static void Unload() => s_prefs = null;

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (s_prefs != null) return s_prefs;
                s_prefs = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                    {
                        using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                        foreach (var kind in doc.RootElement.EnumerateObject())
                            foreach (var p in kind.Value.EnumerateObject())
                                s_prefs[p.Name] = kind.Name switch
                                {
                                    "ints" => (object)p.Value.GetInt32(),
                                    "floats" => p.Value.GetSingle(),
                                    _ => p.Value.GetString(),
                                };
                    }
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + FilePath + ": " + e.Message); }
                return s_prefs;
            }
        }

        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static void SetString(string key, string value) => Prefs[key] = value ?? "";
        public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue) => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void DeleteAll() => Prefs.Clear();
        public static void Save()
        {
            try
            {
                Directory.CreateDirectory(StandIn.Host.DataFolder);
                using var ms = new MemoryStream();
                using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    w.WriteStartObject();
                    foreach (var (kind, type) in new[] { ("ints", typeof(int)), ("floats", typeof(float)), ("strings", typeof(string)) })
                    {
                        w.WriteStartObject(kind);
                        foreach (var kv in Prefs.Where(k => k.Value.GetType() == type).OrderBy(k => k.Key, StringComparer.Ordinal))
                        {
                            if (kv.Value is int i) w.WriteNumber(kv.Key, i);
                            else if (kv.Value is float f) w.WriteNumber(kv.Key, f);
                            else w.WriteString(kv.Key, (string)kv.Value);
                        }
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
                var tmp = FilePath + ".tmp";
                File.WriteAllBytes(tmp, ms.ToArray());
                File.Move(tmp, FilePath, true);
            }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot write " + FilePath + ": " + e.Message); }
        }
    }
}
