// Stand-in for Unity's asset types: Texture/Texture2D (size from the PNG header), Sprite, RenderTexture, AudioClip, TextAsset.
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width = 1, m_Height = 1;

        public virtual int width => m_Width;
        public virtual int height => m_Height;
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        // A texture named name; its size comes from the PNG header when png holds one.
        internal static Texture2D FromPng(string name, byte[] png)
        {
            var t = new Texture2D(1, 1) { name = name };
            if (png != null && png.Length >= 24 && png[1] == 'P' && png[2] == 'N' && png[3] == 'G')
            {
                t.m_Width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
                t.m_Height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
            }
            return t;
        }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }

        internal static Sprite Placeholder(string name) => new Sprite { texture = new Texture2D(1, 1) { name = name }, rect = new Rect(0, 0, 1, 1), name = name };
    }

    public sealed class AudioClip : Object
    {
        internal float m_Length;

        public float length => m_Length;
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_Bytes = bytes;
        }

        public byte[] bytes => m_Bytes;
        public string text => Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF');
        public override string ToString() => text;
    }
}
