// Stand-in for Unity's serialization: which fields a scene or prefab stores, Instantiate's copy of a
// hierarchy, and the references a scene file would hold, filled in for scenes that have no file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Player
    {
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        const BindingFlags k_Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static bool IsEngineType(Type t) => t.Assembly == s_Engine;
        static bool IsProjectScript(Type t) => typeof(MonoBehaviour).IsAssignableFrom(t) && !IsEngineType(t);

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var seen = new HashSet<string>();
            for (var t = type; t != null && t != typeof(object) && !(IsEngineType(t) && typeof(Object).IsAssignableFrom(t)); t = t.BaseType)
            {
                foreach (var f in t.GetFields(k_Fields | BindingFlags.DeclaredOnly))
                {
                    if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    // Names containing '<' are compiler backing fields, so an auto-property marked
                    // [field: SerializeField] is never listed here, unlike Unity, which serializes
                    // it.
                    if (f.Name.Contains("<") || !IsSerializableType(f.FieldType) || !seen.Add(f.Name)) continue;
                    yield return f;
                }
            }
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableElement(t.GetGenericArguments()[0]);
            return IsSerializableElement(t);
        }

        static bool IsSerializableElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsGenericType || t.IsArray || t.IsInterface || t.IsAbstract) return false;
            if (IsEngineType(t)) return t.IsValueType || typeof(Events.UnityEventBase).IsAssignableFrom(t) || t.IsSerializable;
            return t.IsSerializable;
        }

        // ---------- Instantiate ----------

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, (Vector3 pos, Quaternion rot)? place)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // A non-GameObject object is copied field by field, shallowly, including fields
                // Unity would not serialize, so reference-type fields end up shared with the
                // original; Unity's Instantiate copies only serialized data.
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                foreach (var f in AllFields(original.GetType())) f.SetValue(copy, f.GetValue(original));
                copy.m_Id = new Object().m_Id;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            bool wasBuilding = s_Building;
            s_Building = true;
            GameObject clone;
            try
            {
                clone = CloneTree(srcGo, null, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component sc && !(sc is Transform)) CopyComponent(sc, (Component)pair.Value, map);
                clone.name = srcGo.name + "(Clone)";
                clone.m_IsPrefab = false;
                clone.m_DontDestroy = false;
                var t = clone.transform;
                t.localPosition = srcGo.transform.localPosition;
                t.localRotation = srcGo.transform.localRotation;
                t.localScale = srcGo.transform.localScale;
                if (parent != null) t.SetParent(parent, worldPositionStays);
                if (place.HasValue) { t.position = place.Value.pos; t.rotation = place.Value.rot; }
            }
            finally { s_Building = wasBuilding; }
            if (!s_Building && clone.activeInHierarchy) ActivationChanged(clone, true);
            return original is GameObject ? clone : map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            map[src] = go;
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            var st = src.transform; var dt = go.transform;
            map[st] = dt;
            if (parent != null) { dt.m_Parent = parent; parent.m_Children.Add(dt); }
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            if (st is RectTransform sr && dt is RectTransform dr)
            {
                dr.sizeDelta = sr.sizeDelta; dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot;
            }
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in st.m_Children.ToList()) CloneTree(child.m_GameObject, dt, map);
            return go;
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(k_Fields | BindingFlags.DeclaredOnly))
                    if (!f.IsStatic && !f.IsLiteral) yield return f;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            if (IsEngineType(src.GetType()))
            {
                foreach (var f in AllFields(src.GetType()))
                {
                    if (f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(Behaviour) || f.DeclaringType == typeof(MonoBehaviour) || f.IsInitOnly) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, true));
                }
                return;
            }
            foreach (var f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, false));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, bool engine)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Events.UnityEventBase e: return e.ClonePersistent(x => x is Object ox && map.TryGetValue(ox, out var mx) ? mx : x);
                case Array a:
                {
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, engine), i);
                    return na;
                }
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                {
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) nl.Add(CopyValue(x, map, engine));
                    return nl;
                }
            }
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || type.IsValueType || engine) return v;
            if (!type.IsSerializable) return v;
            var copy = Activator.CreateInstance(type, true);
            foreach (var f in SerializedFields(type)) f.SetValue(copy, CopyValue(f.GetValue(v), map, false));
            return copy;
        }

        // ---------- references a scene would hold ----------

        static readonly Dictionary<Type, Type> s_Defaults = new Dictionary<Type, Type>();

        /// <summary>The concrete type that stands for an abstract one (TMP_Text is a TextMeshProUGUI).</summary>
        public static void SetDefaultImplementation(Type abstractType, Type concrete) => s_Defaults[abstractType] = concrete;
        internal static Type DefaultImplementation(Type t)
        {
            if (s_Defaults.TryGetValue(t, out var c)) return c;
            throw new ArgumentException($"Cannot add a component of abstract type {t.Name}");
        }

        static readonly HashSet<(Type, string)> s_Skip = new HashSet<(Type, string)>();
        /// <summary>Makes GO, built by the scene table, a prefab asset: out of the scene, cloned by Instantiate.</summary>
        public static GameObject Prefab(GameObject go) { go.m_IsPrefab = true; return go; }

        /// <summary>A field that the scene leaves empty.</summary>
        public static void LeaveEmpty(Type type, string field) => s_Skip.Add((type, field));

        static void FillScene(List<GameObject> created)
        {
            var queue = new Queue<Component>();
            foreach (var go in created)
                foreach (var c in go.m_Components)
                    if (!IsEngineType(c.GetType())) queue.Enqueue(c);
            while (queue.Count > 0)
            {
                var c = queue.Dequeue();
                if (c.m_Destroyed) continue;
                foreach (var f in SerializedFields(c.GetType()))
                {
                    if (s_Skip.Contains((f.DeclaringType, f.Name))) continue;
                    object v = f.GetValue(c);
                    bool hidden = f.GetCustomAttribute<HideInInspector>() != null;
                    object nv = FillValue(v, f.FieldType, f.Name, c, queue, hidden);
                    if (!ReferenceEquals(nv, v)) f.SetValue(c, nv);
                }
            }
        }

        static object FillValue(object v, Type type, string name, Component owner, Queue<Component> queue, bool hidden)
        {
            if (type == typeof(string)) return v ?? "";
            if (type.IsArray)
            {
                var et = type.GetElementType();
                var a = (Array)v ?? Array.CreateInstance(et, 0);
                for (int i = 0; i < a.Length; i++) a.SetValue(FillValue(a.GetValue(i), et, name + i, owner, queue, hidden), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = type.GetGenericArguments()[0];
                var l = (IList)v ?? (IList)Activator.CreateInstance(type);
                for (int i = 0; i < l.Count; i++) l[i] = FillValue(l[i], et, name + i, owner, queue, hidden);
                return l;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                // An empty reference field gets a made-up object here instead of staying null, as
                // an unassigned field does in Unity; only [HideInInspector] fields and pairs
                // registered with LeaveEmpty stay empty.
                if (!Object.IsNull((Object)v) || hidden) return v;
                return MakeReference(type, name, owner, queue);
            }
            if (v == null && !type.IsValueType && type.IsSerializable && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                v = Activator.CreateInstance(type);
                if (!IsEngineType(type))
                    foreach (var f in SerializedFields(type)) f.SetValue(v, FillValue(f.GetValue(v), f.FieldType, f.Name, owner, queue, hidden));
            }
            return v;
        }

        static Object MakeReference(Type type, string name, Component owner, Queue<Component> queue)
        {
            // The field name picks the case. A name containing 'prefab' (any case) gets a new
            // prefab GameObject outside the scene. Another project-script field takes the first
            // object FindObjects returns. Otherwise a new child of the owner is built with the
            // component, and that component's own fields are queued to be filled in turn.
            bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            if (IsProjectScript(type) && !prefab && !type.IsAbstract)
            {
                var existing = FindObjects(type, true).FirstOrDefault();
                if (existing != null) return existing;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = new GameObject(name);
                if (prefab) go.m_IsPrefab = true;
                else go.transform.SetParent(owner.transform, false);
                Component comp = null;
                if (type != typeof(GameObject))
                {
                    var ct = type.IsAbstract ? DefaultImplementation(type) : type;
                    comp = go.GetComponent(ct) ?? go.AddComponent(ct);
                }
                foreach (var c in go.m_Components) if (!IsEngineType(c.GetType())) queue.Enqueue(c);
                return type == typeof(GameObject) ? go : comp;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !IsEngineType(type)) return null;
            if (type.IsAbstract) return null;
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
    }
}
