// Stand-in for Unity's Instantiate: a deep clone of a GameObject hierarchy through its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object Skip = new object();

        internal static Object Clone(Object original)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            // Only a GameObject or a Component is handled here: any other Object, such as a
            // material or a ScriptableObject, fails this cast with an InvalidCastException in this
            // stub, while Unity's Instantiate clones it.
            var go = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var root = Copy(go, null, map);
            foreach (var p in map)
                if (p.Key is Component) CopyFields(p.Key, p.Value, map, 0);
            root.m_Name = go.m_Name + "(Clone)";
            root.transform.SetScene(true);
            Engine.roots.Add(root.transform);
            root.Refresh();
            return map[original];
        }

        static GameObject Copy(GameObject g, Transform parent, Dictionary<Object, Object> map)
        {
            var n = new GameObject(g.m_Name, true) { m_Active = g.m_Active };
            map[g] = n;
            map[g.transform] = n.transform;
            foreach (var c in g.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var k = (Component)Activator.CreateInstance(c.GetType(), true);
                k.m_GameObject = n;
                n.m_Components.Add(k);
                map[c] = k;
            }
            if (parent != null)
            {
                n.transform.m_Parent = parent;
                parent.m_Children.Add(n.transform);
            }
            foreach (var t in g.transform.m_Children) Copy(t.gameObject, n.transform, map);
            return n;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in JsonUtility.Fields(src.GetType()))
            {
                var v = Value(f.GetValue(src), map, depth);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        // The clone of a serialized value: hierarchy references remapped, plain serializable values copied, Skip if not serialized.
        static object Value(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var r = (Array)a.Clone();
                    if (!a.GetType().GetElementType().IsPrimitive)
                        for (int i = 0; i < a.Length; i++) r.SetValue(Item(a.GetValue(i), map, depth), i);
                    return r;
            }
            var t = v.GetType();
            if (t.IsValueType) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) l.Add(Item(x, map, depth));
                return l;
            }
            if (depth > 8 || !t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(object).Assembly) return Skip;
            object n;
            try { n = Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, n, map, depth + 1);
            return n;
        }

        static object Item(object x, Dictionary<Object, Object> map, int depth)
        {
            var v = Value(x, map, depth);
            return v == Skip ? x : v;
        }
    }
}
