// Stand-in for Unity's asset types (Texture, Texture2D, Sprite, AudioClip, Material, TextAsset, Font): blank placeholders, nothing drawn.
using System;
using System.Text;

namespace UnityEngine
{
    public partial class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public enum SpriteMeshType
    {
        FullRect = 0,
        Tight = 1
    }

    public sealed partial class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;
        private float m_PixelsPerUnit = 100f;

        public Texture2D texture => m_Texture;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        /// <summary>
        /// Here extrude and meshType are ignored and the sprite is made as by the four-argument
        /// overload, unlike Unity, which uses them to build the sprite's mesh.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite sprite = new Sprite { m_Texture = texture, m_Rect = rect, m_PixelsPerUnit = pixelsPerUnit };
            if (texture != null) sprite.name = texture.name;
            return sprite;
        }
    }

    public sealed partial class AudioClip : Object
    {
    }

    public partial class Material : Object
    {
    }

    public partial class TextAsset : Object
    {
        private byte[] m_Bytes = new byte[0];

        public TextAsset() { }

        internal static TextAsset FromBytes(byte[] bytes) => new TextAsset { m_Bytes = bytes };

        public string text => Encoding.UTF8.GetString(m_Bytes);

        public override string ToString() => text;
    }
}
