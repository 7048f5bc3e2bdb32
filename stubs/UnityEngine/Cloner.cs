// Stand-in for Unity's Instantiate (hierarchy clone with in-hierarchy references remapped) and its serialization rules (Unity is not on this machine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine.StandIn
{
    internal static class SerialUtil
    {
        const BindingFlags Decl = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        static readonly Dictionary<Type, FieldInfo[]> s_copyFields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> s_serFields = new Dictionary<Type, FieldInfo[]>();
        static bool s_loadedRefs;

        internal static bool IsStub(Assembly a) { var n = a.GetName().Name; return n == "UnityEngine" || n.StartsWith("UnityEngine.") || n == "Plugins"; }
        internal static bool IsStub(Type t) => IsStub(t.Assembly);

        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_types)
            {
                if (s_types.TryGetValue(name, out var t)) return t;
                t = Search(name);
                if (t == null && !s_loadedRefs) { s_loadedRefs = true; LoadReferenced(); t = Search(name); }
                if (t != null) s_types[name] = t;
                return t;
            }
        }
        static Type Search(string name)
        {
            Type best = null;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic) continue;
                var t = a.GetType(name, false);
                if (t != null) return t;
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                foreach (var x in types)
                    if (x.Name == name || x.FullName == name)
                    {
                        if (typeof(Object).IsAssignableFrom(x)) return x;
                        best ??= x;
                    }
            }
            return best;
        }
        static void LoadReferenced()
        {
            var seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            var q = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (q.Count > 0)
                foreach (var r in q.Dequeue().GetReferencedAssemblies())
                    if (seen.Add(r.Name)) { try { q.Enqueue(Assembly.Load(r)); } catch { } }
        }

        static Type StopType(Type t) => typeof(Component).IsAssignableFrom(t) ? typeof(Component) : typeof(ScriptableObject).IsAssignableFrom(t) ? typeof(ScriptableObject) : typeof(Object).IsAssignableFrom(t) ? typeof(Object) : typeof(object);

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsNotSerialized) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null && f.GetCustomAttribute<SerializeReference>() == null) return false;
            return IsSerializableType(f.FieldType);
        }
        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && !IsList(t.GetElementType()) && IsSerializableType(t.GetElementType());
            if (IsList(t)) { var e = t.GetGenericArguments()[0]; return !e.IsArray && !IsList(e) && IsSerializableType(e); }
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            // A [SerializeReference] field of an abstract or interface type is left out here,
            // while Unity serializes such a field by reference and keeps its concrete object.
            if (t.IsAbstract || t.IsInterface) return false;
            return t.IsSerializable || typeof(UnityEventBase).IsAssignableFrom(t);
        }
        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>Unity-serialized fields of a type (public or [SerializeField]), base classes first.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_serFields)
            {
                if (s_serFields.TryGetValue(type, out var r)) return r;
                var l = new List<FieldInfo>(); var stop = StopType(type);
                for (var t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                    l.InsertRange(0, t.GetFields(Decl).Where(f => IsSerializedField(f)));
                return s_serFields[type] = l.ToArray();
            }
        }

        /// <summary>Fields Instantiate copies: stub (engine) types copy every field; game types every field too, but
        /// non-serialized collection/class fields keep the fresh instance's value (as Unity's serializer would).</summary>
        internal static FieldInfo[] CopyFields(Type type)
        {
            lock (s_copyFields)
            {
                if (s_copyFields.TryGetValue(type, out var r)) return r;
                var l = new List<FieldInfo>(); var stop = StopType(type);
                for (var t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(Decl))
                    {
                        if (f.IsStatic || f.IsLiteral || f.IsNotSerialized) continue;
                        if (IsStub(t)) { l.Add(f); continue; }
                        if (f.IsInitOnly) continue;
                        var ft = f.FieldType;
                        if (IsSerializedField(f) || ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft)) l.Add(f);
                    }
                return s_copyFields[type] = l.ToArray();
            }
        }

        /// <summary>What Unity's serializer gives a new component or asset: null serialized strings become "",
        /// arrays/lists empty, [Serializable] class fields new instances (object references stay null).</summary>
        internal static void InitSerializedDefaults(object target, int depth = 0)
        {
            if (target == null || IsStub(target.GetType()) || depth > 6) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                var ft = f.FieldType; object v = null;
                if (ft == typeof(string)) v = "";
                else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                else if (IsList(ft)) v = Activator.CreateInstance(ft);
                else if (!ft.IsValueType && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft)) { v = NewInstance(ft); InitSerializedDefaults(v, depth + 1); }
                if (v != null) f.SetValue(target, v);
            }
        }

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (parent != null && !Object.IsAlive(parent)) parent = null;
            if (original is GameObject || original is Component)
            {
                var srcGo = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                var root = CloneTree(srcGo, map);
                foreach (var kv in map.ToArray())
                    if (kv.Key is Component c) CopyFields(c, kv.Value, map, 0);
                root.name = srcGo.name + "(Clone)";
                var rt = root.transform; var st = srcGo.transform;
                if (parent != null) { rt.m_parent = parent; parent.m_children.Add(rt); }
                if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot ?? Quaternion.identity; }
                else if (parent != null && worldStays)
                {
                    rt.position = st.position; rt.rotation = st.rotation;
                    var ps = parent.lossyScale; var ws = st.lossyScale;
                    rt.localScale = new Vector3(ps.x == 0 ? ws.x : ws.x / ps.x, ps.y == 0 ? ws.y : ws.y / ps.y, ps.z == 0 ? ws.z : ws.z / ps.z);
                }
                if (root.activeInHierarchy) Engine.Activate(root);
                return original is GameObject ? root : (Object)map[original];
            }
            var copy = (Object)SerialUtil.NewInstance(original.GetType());
            CopyFields(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance), 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true, src.transform is RectTransform);
            go.tag = src.tag; go.layer = src.layer; go.m_activeSelf = src.m_activeSelf; go.isStatic = src.isStatic;
            Transform s = src.transform, d = go.transform;
            d.m_localPosition = s.m_localPosition; d.m_localRotation = s.m_localRotation; d.m_localScale = s.m_localScale;
            map[src] = go; map[s] = d;
            foreach (var c in src.m_components.ToArray())
            {
                if (c is Transform || !Object.IsAlive(c)) continue;
                var nc = (Component)SerialUtil.NewInstance(c.GetType());
                go.Attach(nc);
                map[c] = nc;
            }
            foreach (var ch in s.m_children.ToArray())
            {
                if (!Object.IsAlive(ch)) continue;
                var cc = CloneTree(ch.gameObject, map);
                cc.transform.m_parent = d; d.m_children.Add(cc.transform);
            }
            return go;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerialUtil.CopyFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        internal static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Delegate _: return null;
                // The clone's event starts with no listeners; Unity's Instantiate keeps the
                // persistent listeners set in the inspector and drops only those added at run
                // time.
                case UnityEventBase _: return SerialUtil.NewInstance(v.GetType());
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t.IsPointer) return v;
            if (t.IsArray)
            {
                var a = (Array)v; var et = t.GetElementType();
                if (et.IsPrimitive || et.IsEnum || et == typeof(string)) return a.Clone();
                var na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsValueType) return v;
            if (depth > 8) return v;
            if (v is IList list && t.IsGenericType && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in list) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) nd[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
                return nd;
            }
            // The clone shares this same object with the original, as it also does past the depth
            // limit and for classes that are not [Serializable]; Unity's Instantiate gives a clone
            // no shared plain C# objects.
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return v;
            if (t.IsSerializable)
            {
                var n = SerialUtil.NewInstance(t);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return v;
        }
    }
}
