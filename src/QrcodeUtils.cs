/*
 * Builds QR code images with ZXing as raw pixels, Unity textures or sprites, each form built on
 * the one before it. The logo variants encode at the highest error-correction level and draw the
 * code into an RGBA32 texture. They then stamp a scaled logo over the centre, copying only fully
 * opaque logo pixels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using ZXing.QrCode.Internal;

public class QrcodeUtils : MonoBehaviour {

    /// <summary>
    /// Maps 0–3 to levels L, M, Q and H. Any other int makes the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<int, ErrorCorrectionLevel> _mapErrorCorrection
        = new Dictionary<int, ErrorCorrectionLevel> {
            { 0, ErrorCorrectionLevel.L },
            { 1, ErrorCorrectionLevel.M },
            { 2, ErrorCorrectionLevel.Q },
            { 3, ErrorCorrectionLevel.H }
        };

    public static Color32[] MakeQrcodePixels(string str, int width, int height, int margin = 1, int errorCorrectionLevel = 0) {
        QrCodeEncodingOptions options = new QrCodeEncodingOptions() {
            ErrorCorrection = _mapErrorCorrection[errorCorrectionLevel],
            CharacterSet = "UTF-8",
            Width = width,
            Height = height,
            Margin = margin
        };
        var writer = new ZXing.BarcodeWriter() {
            Format = BarcodeFormat.QR_CODE,
            Options = options
        };

        return writer.Write(str);
    }

    public static Texture2D MakeQrcodeTexture(string str, int width, int height, int margin = 1, int errorCorrectionLevel = 0) {
        Texture2D texture = new Texture2D(width, height);
        // The texture is width×height, so the written pixel array has to match that size for
        // SetPixels32.
        texture.SetPixels32(MakeQrcodePixels(str, width, height, margin, errorCorrectionLevel));
        // Apply uploads the pixel changes to the GPU; without it the sprite would not show the
        // code.
        texture.Apply();
        return texture;
    }

    public static Sprite MakeQrcodeSprite(string str, int width, int height, int margin = 1, int errorCorrectionLevel = 0) {
        var texture = MakeQrcodeTexture(str, width, height, margin, errorCorrectionLevel);
        return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    public static Texture2D MakeQrcodeWithLogoTexture(string str, int width, int height, Texture2D logoTexture, float logoPercentage = 0.06f, int margin = 1) {
        // Only warns; the value is not clamped.
        if (logoPercentage > 0.15) Debug.LogWarning("Logo 面积占比过大会导致二维码难以被识别，请降低 logoPercentage 的值");

        Texture2D qrcodeTexture = new Texture2D(width, height, TextureFormat.RGBA32, false);

        // 1. 生成二维码
        var encodeOptions = new Dictionary<EncodeHintType, object>() {
            { EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.H },
            { EncodeHintType.CHARACTER_SET, "UTF-8" },
            { EncodeHintType.MARGIN, margin }
        };
        var writer = new MultiFormatWriter();
        BitMatrix bitMatrix = writer.encode(str, BarcodeFormat.QR_CODE, width, height, encodeOptions);
        // 2. 计算 Logo 的宽高，并绘制到二维码上
        int[] rect = bitMatrix.getEnclosingRectangle();
        int rectWidth = rect[2], rectHeight = rect[3];
        int logoPixels = logoTexture.width * logoTexture.height;
        // Scales the logo so its area is logoPercentage of the code area. For example, a 200×200
        // area at 0.06 gives 2400 px; a 100×100 logo gives scale sqrt(0.24)≈0.49, so the logo is
        // 48×48 after truncation, centred at x=(256−48)/2=104 in a 256-wide image.
        float scale = Mathf.Sqrt(rectWidth * rectHeight * logoPercentage / logoPixels);
        int logoWidth = (int)(logoTexture.width * scale), logoHeight = (int)(logoTexture.height * scale);
        int logoX = (width - logoWidth) / 2;
        int logoY = (height - logoHeight) / 2;
        // 3. 将 Logo 进行缩放
        Texture2D logoTextureResized = TextureUtils.ScaleTexture(logoTexture, logoWidth, logoHeight);
        // 4. 将二维码像素填充到背景图
        var barcodeWriter = new BarcodeWriter();
        qrcodeTexture.SetPixels32(barcodeWriter.Write(bitMatrix));
        // 5. 将 Logo 像素填充到二维码上（中心位置）
        for (int x = 0; x < logoWidth; x++) {
            for (int y = 0; y < logoHeight; y++) {
                Color pixelColor = logoTextureResized.GetPixel(x, y);
                // 透明部分不填充
                if (pixelColor.a >= 1) qrcodeTexture.SetPixel(logoX + x, logoY + y, pixelColor);
            }
        }
        // The resized texture is destroyed once its pixels have been drawn.
        Destroy(logoTextureResized);

        qrcodeTexture.Apply();

        return qrcodeTexture;
    }

    public static Texture2D MakeQrcodeWithLogoTexture(string str, int width, int height, Sprite logoSprite, float logoPercentage = 0.06f, int margin = 1) {
        // Sprite.texture is the whole underlying texture, so an atlas sprite passes the full atlas
        // as the logo.
        return MakeQrcodeWithLogoTexture(str, width, height, logoSprite.texture, logoPercentage, margin);
    }

    public static Sprite MakeQrcodeWithLogoSprite(string str, int width, int height, Texture2D logoTexture, float logoPercentage = 0.06f, int margin = 1) {
        var texture = MakeQrcodeWithLogoTexture(str, width, height, logoTexture, logoPercentage, margin);
        return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    public static Sprite MakeQrcodeWithLogoSprite(string str, int width, int height, Sprite logoSprite, float logoPercentage = 0.06f, int margin = 1) {
        var texture = MakeQrcodeWithLogoTexture(str, width, height, logoSprite.texture, logoPercentage, margin);
        return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

}
