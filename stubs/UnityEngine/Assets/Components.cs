// Stand-in for Unity's AudioSource, Camera, GUITexture and Animator (bool parameters send their view-given messages like clip events; int parameters may show children).
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;

        // Every clip is a placeholder of no length: it has ended as soon as it plays.
        public bool isPlaying => false;
        /// <summary>
        /// Play makes no sound in this stub, whereas Unity's AudioSource plays its clip.
        /// </summary>
        public void Play() { }
        public void Stop() { }
    }

    public sealed class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public bool orthographic;
        public Color backgroundColor;

        public static Camera main
        {
            get
            {
                // This stub finds the camera by the object name "Main Camera"; Unity's Camera.main
                // finds an enabled camera tagged MainCamera.
                var go = GameObject.Find("Main Camera");
                return go != null ? go.GetComponent<Camera>() : null;
            }
        }
    }

    public sealed class GUITexture : Behaviour
    {
        public Rect pixelInset;

        /// <summary>
        /// Always false in this stub, so no point ever hits the texture; Unity tests the point
        /// against the drawn rectangle.
        /// </summary>
        public bool HitTest(Vector3 screenPosition, Camera camera) => false;
    }

    public sealed class Animator : Behaviour
    {
        [Serializable]
        internal class BoolEvent
        {
            public string name, onTrue, onFalse;
            public bool start;
        }

        // An int parameter's value shows the children listed for it (names space-separated, by value) and hides the others listed.
        [Serializable]
        internal class IntChildren
        {
            public string name;
            public List<string> shows = new List<string>();
        }

        [SerializeField] List<BoolEvent> m_Events = new List<BoolEvent>();
        [SerializeField] List<IntChildren> m_Children = new List<IntChildren>();
        [NonSerialized] Dictionary<string, float> m_Values;

        Dictionary<string, float> Values
        {
            get
            {
                if (m_Values == null)
                {
                    m_Values = new Dictionary<string, float>();
                    foreach (var e in m_Events)
                    {
                        m_Values[e.name] = e.start ? 1 : 0;
                    }
                }
                return m_Values;
            }
        }

        // A view's entry: parameter name -> [message when true, message when false, starting value],
        // or for an int parameter, per value the children it shows: [[], ["A"], ["A", "B"]].
        internal void Configure(string parameter, JsonElement entry)
        {
            var e = new BoolEvent { name = parameter };
            var a = entry.ValueKind == JsonValueKind.Array ? new List<JsonElement>(entry.EnumerateArray()) : new List<JsonElement>();
            if (a.Count > 0 && a[0].ValueKind == JsonValueKind.Array)
            {
                var c = new IntChildren { name = parameter };
                foreach (var v in a)
                {
                    c.shows.Add(string.Join(" ", v.EnumerateArray()));
                }
                m_Children.Add(c);
                return;
            }
            string At(int i) => i < a.Count && a[i].ValueKind == JsonValueKind.String ? a[i].GetString() : null;
            e.onTrue = At(0);
            e.onFalse = At(1);
            e.start = a.Count > 2 && a[2].ValueKind == JsonValueKind.True;
            m_Events.Add(e);
        }

        internal override void OnEngineAwake()
        {
            foreach (var e in m_Events)
            {
                if (e.start)
                {
                    Send(e.onTrue);
                }
            }
        }

        void Send(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                // Messages arrive a fixed quarter second later in this stub, while Unity's
                // Animator fires events from the controller's clips as they play.
                Engine.Schedule(0.25f, () =>
                {
                    if (this && gameObject.activeInHierarchy)
                    {
                        gameObject.SendMessageToBehaviours(message);
                    }
                });
            }
        }

        public bool GetBool(string name) => Values.TryGetValue(name, out var v) && v != 0;
        public void SetInteger(string name, int value)
        {
            Values[name] = value;
            var c = m_Children.Find(x => x.name == name);
            if (c != null)
            {
                var all = string.Join(" ", c.shows).Split(' ');
                var shown = value >= 0 && value < c.shows.Count ? c.shows[value].Split(' ') : new string[0];
                foreach (var t in transform.m_Children)
                {
                    if (Array.IndexOf(all, t.m_GameObject.name) >= 0)
                    {
                        t.m_GameObject.SetActive(Array.IndexOf(shown, t.m_GameObject.name) >= 0);
                    }
                }
            }
        }
        public void SetFloat(string name, float value) => Values[name] = value;

        public void SetBool(string name, bool value)
        {
            if (GetBool(name) == value)
            {
                return;
            }
            Values[name] = value ? 1 : 0;
            var e = m_Events.Find(x => x.name == name);
            if (e != null)
            {
                // The show/hide clip fades the window's CanvasGroup in or out.
                var group = GetComponent<CanvasGroup>();
                if (group != null)
                {
                    group.alpha = value ? 1 : 0;
                }
                Send(value ? e.onTrue : e.onFalse);
            }
        }
    }
}
