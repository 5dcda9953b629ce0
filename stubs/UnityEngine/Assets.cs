// Stand-in for UnityEngine's asset types: TextAsset, Sprite, Texture, Texture2D, Material, Shader, AudioClip.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] data;

        public TextAsset()
            : this("")
        {
        }

        public TextAsset(string text)
        {
            data = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes, string name)
        {
            data = bytes;
            this.name = name;
        }

        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }

        // No renderer: nothing is read back.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
        }

        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        /// <summary>
        /// Rect, pivot and pixelsPerUnit are ignored and only the texture's name is kept, whereas
        /// Unity builds the sprite from them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite s = new Sprite();
            s.name = texture == null ? "Sprite" : texture.name;
            return s;
        }
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        public Vector2 mainTextureOffset { get; set; }

        public Material(Shader shader)
        {
        }

        /// <summary>
        /// Copies only the name, whereas Unity copies all properties, mainTextureOffset included.
        /// </summary>
        public Material(Material source)
        {
            name = source.name;
        }
    }

    public class AudioClip : Object
    {
    }
}
