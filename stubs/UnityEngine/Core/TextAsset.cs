// Stand-in for UnityEngine.TextAsset (engine text/binary resource).
using System.Text;

namespace UnityEngine
{
    /// <summary>A file's contents as loaded by Resources.Load&lt;TextAsset&gt;.</summary>
    public class TextAsset : Object
    {
        private readonly byte[] data;

        public TextAsset() : this("")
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

        public string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');

        public byte[] bytes => data;
    }
}
