// Stand-in for Unity's asset types: Texture/Texture2D (size from the PNG header), Sprite, RenderTexture, AudioClip, TextAsset.
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width = 1, m_Height = 1;

        public int width => m_Width;
        public int height => m_Height;
    }

    public sealed class Texture2D : Texture
    {
        // A texture named name; its size comes from the PNG header.
        internal static Texture2D FromPng(string name, byte[] png)
        {
            var t = new Texture2D { name = name };
            if (png.Length >= 24 && png[1] == 'P' && png[2] == 'N' && png[3] == 'G')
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
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture != null ? texture.name : "" };
    }

    public sealed class AudioClip : Object
    {
    }

    public class TextAsset : Object
    {
        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            text = Decode(bytes);
        }

        public string text { get; }
        public override string ToString() => text;

        // UTF-8 text without a byte order mark.
        internal static string Decode(byte[] bytes) => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
    }
}
