// Stand-in for ZXing.Net's Unity binding: the non-generic BarcodeWriter that gives Color32 pixels,
// which the ZXing.Net package lacks. The encoding itself is the real package's.
using UnityEngine;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing
{
    /// <summary>
    /// A barcode writer whose output is a Color32 array ready for Texture2D.SetPixels32.
    /// </summary>
    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter()
        {
            Renderer = new Color32Renderer();
        }
    }

    /// <summary>
    /// Renders a bit matrix black on white, one pixel a module, matrix width x height pixels,
    /// with the rows bottom-up as Texture2D.SetPixels32 reads them.
    /// </summary>
    public class Color32Renderer : IBarcodeRenderer<Color32[]>
    {
        private static readonly Color32 Black = new Color32(0, 0, 0, 255);
        private static readonly Color32 White = new Color32(255, 255, 255, 255);

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content)
        {
            return Render(matrix, format, content, null);
        }

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            int width = matrix.Width;
            int height = matrix.Height;
            var pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
            {
                int row = (height - 1 - y) * width;
                for (int x = 0; x < width; x++)
                {
                    pixels[row + x] = matrix[x, y] ? Black : White;
                }
            }
            return pixels;
        }
    }
}
