// Stand-ins for Unity's asset types. TextAsset holds a file's bytes and text; the art and sound
// types (Sprite, Texture, Texture2D, Material, Font, AudioClip) are blank placeholders, since
// nothing is drawn or played; a Material keeps the shader values the scripts set.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private byte[] _bytes;

        private TextAsset() : this(new byte[0], "")
        {
        }

        internal TextAsset(byte[] bytes, string name)
        {
            _bytes = bytes;
            this.name = name;
        }

        public byte[] bytes
        {
            get { return (byte[])_bytes.Clone(); }
        }

        public string text
        {
            get
            {
                bool bom = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF;
                return bom ? Encoding.UTF8.GetString(_bytes, 3, _bytes.Length - 3) : Encoding.UTF8.GetString(_bytes);
            }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Font : Object
    {
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Keeps the shader properties the scripts set.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        public void SetFloat(string propertyName, float value)
        {
            _floats[propertyName] = value;
        }

        public void SetTexture(string propertyName, Texture value)
        {
            _textures[propertyName] = value;
        }
    }
}
