// Stand-in for Unity's serialization rules: new components and scriptable objects get non-null
// serialized fields, and Instantiate copies serialized fields deeply, re-pointing references
// into the copied hierarchy at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Serializer
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        const int MaxDepth = 7;

        static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly)
                        yield return f;
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract && t.IsSerializable;
        }

        static Type ListElement(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        internal static object Create(Type t) { return Create(t, 0); }

        static void FillDefaults(object o, int depth)
        {
            if (depth > MaxDepth) return;
            foreach (var f in SerializedFields(o.GetType()))
            {
                if (f.GetValue(o) != null) continue;
                Type ft = f.FieldType;
                if (ft == typeof(string)) f.SetValue(o, "");
                else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ListElement(ft) != null) f.SetValue(o, Activator.CreateInstance(ft));
                else if (IsSerializableClass(ft) && depth < MaxDepth) f.SetValue(o, Create(ft, depth + 1));
            }
        }

        static object Create(Type t, int depth)
        {
            object o = Activator.CreateInstance(t, true);
            FillDefaults(o, depth);
            return o;
        }

        // Instantiate: a GameObject or a component clones the whole GameObject hierarchy.
        internal static Object Instantiate(Object original, Vector3? position = null, Quaternion? rotation = null)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return CloneAsset(original);

            var map = new Dictionary<Object, Object>();
            Engine.sDeferDepth++;
            GameObject copy;
            try
            {
                copy = CloneTree(source, null, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, 0);
                copy.name = source.name + "(Clone)";
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            }
            finally { Engine.sDeferDepth--; }
            Engine.FlushDeferred();
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            int saved = Engine.sAssetDepth;
            Engine.sAssetDepth = 0;
            var copy = new GameObject(source.name) { tag = source.tag };
            Engine.sAssetDepth = saved;
            copy.mActiveSelf = source.mActiveSelf;
            map[source] = copy;
            Transform st = source.transform, ct = copy.transform;
            map[st] = ct;
            if (parent != null) ct.parent = parent;
            ct.localPosition = st.localPosition; ct.localRotation = st.localRotation; ct.localScale = st.localScale;
            foreach (var c in source.mComponents)
            {
                if (c is Transform || c.mDestroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                if (c is Behaviour b) ((Behaviour)cc).enabled = b.enabled;
                map[c] = cc;
                Engine.Sync(cc);
            }
            foreach (Transform child in st.mChildren.ToList())
                CloneTree(child.gameObject, ct, map);
            return copy;
        }

        static Object CloneAsset(Object original)
        {
            Type t = original.GetType();
            Object copy;
            var ctor = t.GetConstructor(new[] { t });
            if (ctor != null) copy = (Object)ctor.Invoke(new object[] { original });
            else
            {
                copy = (Object)Activator.CreateInstance(t, true);
                CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
            }
            copy.name = original.name + "(Clone)";
            Engine.Enable(copy as ScriptableObject);
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(from.GetType()))
            {
                object v = f.GetValue(from);
                if (!(v is Delegate)) f.SetValue(to, CopyValue(v, f.FieldType, map, depth));
            }
        }

        static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth)
        {
            if (v == null)
                return declared.IsArray || ListElement(declared) != null || (IsSerializableClass(declared) && depth < MaxDepth)
                    ? Create(declared, depth + 1) : declared == typeof(string) ? "" : null;
            if (v is Object uo) return map.TryGetValue(uo, out var mapped) ? mapped : uo;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            // Jagged arrays and lists of lists are copied here as well, though Unity does not
            // serialize them.
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; ++i) copy.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map, depth + 1), i);
                return copy;
            }
            if (ListElement(t) != null)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) copy.Add(CopyValue(item, ListElement(t), map, depth + 1));
                return copy;
            }
            // The copy takes the value's runtime type, whereas Unity copies such a field by its
            // declared type, so a subclass instance comes back as the base class there.
            if (IsSerializableClass(t) && depth < MaxDepth)
            {
                object copy = Activator.CreateInstance(t, true);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            // Here a field holding a class without [Serializable] is set to null on the copy,
            // whereas Unity does not serialize it and leaves the value the new object's
            // constructor gave it.
            return null;
        }
    }
}
