// Stand-in for Unity's prefab loading: builds asset GameObject trees from the JSON views (.prefab files under Assets/Resources).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class ViewLoader
    {
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        sealed class Ctx
        {
            public GameObject root;
            public AssetBundle bundle;
            public Dictionary<string, Object> built;
            public List<(Component c, JsonElement fields, int depth)> pending = new List<(Component, JsonElement, int)>();
        }

        // Creates every object and component first, then sets fields, so paths and views that refer back resolve.
        internal static GameObject Build(string key, JsonElement view, AssetBundle bundle, Dictionary<string, Object> built)
        {
            var ctx = new Ctx { bundle = bundle, built = built };
            ctx.root = Create(view, null, ctx);
            built[key] = ctx.root;
            for (int i = 0; i < ctx.pending.Count; i++)
            {
                Fill(ctx.pending[i], ctx);
            }
            return ctx.root;
        }

        static GameObject Create(JsonElement j, Transform parent, Ctx ctx)
        {
            var go = new GameObject(j.TryGetProperty("name", out var n) ? n.GetString() : "GameObject", true);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            if (j.TryGetProperty("active", out var a) && a.ValueKind == JsonValueKind.False)
            {
                go.SetActive(false);
            }
            if (j.TryGetProperty("components", out var cs))
            {
                foreach (var p in cs.EnumerateObject())
                {
                    ctx.pending.Add((go.AddComponent(FindType(p.Name)), p.Value, 0));
                }
            }
            if (j.TryGetProperty("children", out var ch))
            {
                foreach (var c in ch.EnumerateArray())
                {
                    Create(c, go.transform, ctx);
                }
            }
            return go;
        }

        static bool IsRef(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);

        // Sets the view's values; an object field it leaves out gets a child named after the field (a JSON null keeps it empty).
        static void Fill((Component c, JsonElement fields, int depth) p, Ctx ctx)
        {
            var f = p.fields;
            var obj = f.ValueKind == JsonValueKind.Object;
            if (p.c is Animator an)
            {
                if (obj)
                {
                    foreach (var e in f.EnumerateObject())
                    {
                        an.Configure(e.Name, e.Value);
                    }
                }
                return;
            }
            foreach (var fi in JsonUtility.Fields(p.c.GetType()))
            {
                var t = fi.FieldType;
                if (obj && (f.TryGetProperty(fi.Name, out var v) || fi.Name.StartsWith("m_") && f.TryGetProperty(char.ToLowerInvariant(fi.Name[2]) + fi.Name.Substring(3), out v)))
                {
                    fi.SetValue(p.c, Value(v, t, fi.GetValue(p.c), ctx));
                }
                else if (IsRef(t) && p.depth < 3 && fi.GetValue(p.c) == null && (t == typeof(GameObject) || !t.IsAbstract)
                    && (fi.IsPublic || fi.DeclaringType.Assembly != typeof(GameObject).Assembly))
                {
                    var child = new GameObject(fi.Name, true);
                    child.transform.SetParent(p.c.transform, false);
                    object val = t == typeof(GameObject) ? child : typeof(Transform).IsAssignableFrom(t) ? child.transform : child.AddComponent(t);
                    if (val is Component nc && !(nc is Transform))
                    {
                        ctx.pending.Add((nc, default, p.depth + 1));
                    }
                    fi.SetValue(p.c, val);
                }
            }
        }

        static object Value(JsonElement v, Type t, object cur, Ctx ctx)
        {
            var e = JsonUtility.Elem(t);
            if (e != null && typeof(Object).IsAssignableFrom(e) && v.ValueKind == JsonValueKind.Array)
            {
                return JsonUtility.Seq(v, t, e, item => Value(item, e, null, ctx));
            }
            if (v.ValueKind == JsonValueKind.Null && !t.IsValueType)
            {
                return null;
            }
            if (IsRef(t))
            {
                var go = Resolve(v.GetString(), ctx);
                return go == null ? null : t == typeof(GameObject) ? go : go.GetComponent(t);
            }
            // A sprite, texture or clip here is a bare object carrying only the name, without the
            // image or sound data a Unity asset reference brings.
            if (t == typeof(Sprite))
            {
                return new Sprite { name = v.GetString() };
            }
            if (t == typeof(Texture2D) || t == typeof(Texture))
            {
                return new Texture2D { name = v.GetString() };
            }
            if (t == typeof(AudioClip))
            {
                return new AudioClip { name = v.GetString() };
            }
            return JsonUtility.ReadValue(v, t, cur, 1);
        }

        // "" is the view's root, "A/B" a path below it, "@Folder/Name.prefab" another view (in the same bundle if there).
        static GameObject Resolve(string path, Ctx ctx)
        {
            if (path.StartsWith("@"))
            {
                var rel = path.Substring(1);
                var key = "assets/resources/" + rel;
                var found = ctx.bundle?.Find(key) != null ? ctx.bundle.LoadAsset(key) : Resources.Load(rel, ctx.built);
                return found as GameObject ?? throw new InvalidOperationException("View not found: " + rel);
            }
            var cur = ctx.root.transform;
            foreach (var s in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                Transform next = null;
                for (int i = 0; i < cur.childCount && next == null; i++)
                {
                    if (cur.GetChild(i).gameObject.name == s)
                    {
                        next = cur.GetChild(i);
                    }
                }
                cur = next ?? throw new InvalidOperationException("View " + ctx.root.name + ": no object at " + path);
            }
            return cur.gameObject;
        }

        // Component types by class name (or full name) in the engine and the assemblies that use it.
        static Type FindType(string name)
        {
            if (s_Types.TryGetValue(name, out var found))
            {
                return found;
            }
            for (int pass = 0; pass < 2; pass++)
            {
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (asm != typeof(Component).Assembly && !Array.Exists(asm.GetReferencedAssemblies(), r => r.Name == "UnityEngine"))
                    {
                        continue;
                    }
                    Type[] types;
                    try
                    {
                        types = asm.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types;
                    }
                    foreach (var t in types)
                    {
                        if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
                        {
                            return s_Types[name] = t;
                        }
                    }
                }
                try
                {
                    Assembly.Load("Game");
                }
                catch
                {
                }
            }
            throw new InvalidOperationException("View component type not found: " + name);
        }
    }
}
