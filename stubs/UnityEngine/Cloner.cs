// Stand-in for the Unity engine's Instantiate: copies an object tree and its serialized fields as the engine's (and Odin's) serializers do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject tree inside Engine.Build, so Awake and OnEnable run only after every
    /// copied component has its fields. CopyTree makes the objects and components and records each
    /// source-to-copy pair in a reference map. CopyFields then fills the serialized fields,
    /// pointing references to anything inside the tree at its copy and deep-copying plain data. A
    /// SerializedMonoBehaviour has every public or [SerializeField] field that isn't a delegate
    /// copied.
    /// </summary>
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot, bool worldStays)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                if (original is Material m) return new Material(m);
                // Other objects, such as a ScriptableObject, are copied with MemberwiseClone, a
                // shallow copy of every field whether serialized or not, whereas Unity copies them
                // through its serializer.
                var o = (Object)CloneMethod.Invoke(original, null);
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = null;
            Engine.Build(() =>
            {
                copy = CopyTree(srcGo, map);
                foreach (var kv in map.ToList())
                    if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, kv.Value, map, sc is Sirenix.OdinInspector.SerializedMonoBehaviour, 0);
                copy.name = srcGo.name + "(Clone)";
                var t = copy.transform;
                if (parent != null) t.SetParent(parent, false);
                if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
                else if (parent != null && worldStays) { t.position = srcGo.transform.position; t.rotation = srcGo.transform.rotation; }
            });
            return original is GameObject ? copy : (Object)map[original];
        }

        static readonly MethodInfo CloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, src.transform is RectTransform);
            g.activeSelfField = src.activeSelfField;
            g.layer = src.layer; g.tag = src.tag;
            map[src] = g; map[src.transform] = g.transform;
            var st = src.transform; var dt = g.transform;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            if (st is RectTransform sr && dt is RectTransform dr)
            {
                dr.sizeDelta = sr.sizeDelta; dr.pivot = sr.pivot; dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax;
            }
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                map[c] = g.AddComponent(c.GetType());
            }
            foreach (var ch in st.children.ToList())
            {
                if (ch.gameObject.destroyed) continue;
                var cg = CopyTree(ch.gameObject, map);
                cg.transform.parentField = dt;
                dt.children.Add(cg.transform);
            }
            return g;
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (var ty = t; ty != null && ty != typeof(object); ty = ty.BaseType)
                foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static bool IsSerialized(FieldInfo f, bool odin)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            // Auto-property backing fields are always skipped, even with [field: SerializeField],
            // which Unity does serialize.
            if (f.Name.Contains("<")) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return odin ? !typeof(Delegate).IsAssignableFrom(f.FieldType) : UnitySerializable(f.FieldType, 0);
        }

        static bool UnitySerializable(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return depth == 0 && UnitySerializable(t.GetElementType(), 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return depth == 0 && UnitySerializable(t.GetGenericArguments()[0], 1);
            if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsSerializable;
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsSerializable && !t.IsGenericType || t.IsSubclassOf(typeof(Events.UnityEventBase));
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool odin, int depth)
        {
            foreach (var f in Fields(src.GetType()))
                if (IsSerialized(f, odin))
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, odin, depth));
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool odin, int depth)
        {
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (depth > 10) return null;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, odin, depth + 1), i);
                return na;
            }
            if (v is IDictionary d)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in d) nd[CopyValue(e.Key, map, odin, depth + 1)] = CopyValue(e.Value, map, odin, depth + 1);
                return nd;
            }
            if (v is IList l)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in l) nl.Add(CopyValue(e, map, odin, depth + 1));
                return nl;
            }
            if (v is Delegate) return null;
            object n;
            try { n = Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, n, map, odin, depth + 1);
            return n;
        }
    }
}
