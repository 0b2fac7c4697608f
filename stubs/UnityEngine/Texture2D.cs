// Stand-in for Unity's UnityEngine.Texture2D: a blank placeholder with a size, keeping the bytes it is given (headless engine, see DESIGN.md).
namespace UnityEngine
{
    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public class Texture2D : Object
    {
        public int width;
        public int height;
        public FilterMode filterMode = FilterMode.Bilinear;
        public byte[] bytes = new byte[0];

        public Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public byte[] EncodeToPNG()
        {
            return bytes;
        }
    }
}
