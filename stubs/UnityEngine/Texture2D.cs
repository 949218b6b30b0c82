// Stand-in for UnityEngine.Texture2D: an image asset whose pixels are kept in memory.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Out-of-range coordinates are clamped to the edge.
        public void SetPixel(int x, int y, Color color)
        {
            if (pixels == null)
            {
                pixels = new Color[width * height];
            }
            x = x < 0 ? 0 : (x >= width ? width - 1 : x);
            y = y < 0 ? 0 : (y >= height ? height - 1 : y);
            pixels[y * width + x] = color;
        }

        public void Apply()
        {
        }

        // A texture sized from the PNG IHDR header; 8x8 (the engine's error image) when the bytes are not a PNG.
        internal static Texture2D FromPng(byte[] data)
        {
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            bool png = data != null && data.Length >= 24;
            for (int i = 0; png && i < signature.Length; i++)
            {
                png = data[i] == signature[i];
            }
            if (!png)
            {
                return new Texture2D(8, 8);
            }
            return new Texture2D(ReadInt(data, 16), ReadInt(data, 20));
        }

        // A blank 1x1 texture standing in for a named image.
        internal static Texture2D Placeholder(string name)
        {
            return new Texture2D(1, 1) { name = name };
        }

        private static int ReadInt(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }
    }
}
