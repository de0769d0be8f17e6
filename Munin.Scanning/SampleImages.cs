using SkiaSharp;

namespace Munin.Scanning;

/// <summary>
/// Page images for the simulated scanner.
/// </summary>
public static class SampleImages
{
    /// <summary>PNG bytes of an A4 page (210 x 297 mm) at <paramref name="dpi"/>, filled with a
    /// top-to-bottom gradient from white to grey, or grey to white when reversed.</summary>
    public static byte[] A4(int dpi, bool reverseGradient)
    {
        int width = (int)Math.Round(210 / 25.4 * dpi);
        int height = (int)Math.Round(297 / 25.4 * dpi);
        SKColor[] colors = reverseGradient
            ? [SKColors.Gray, SKColors.White]
            : [SKColors.White, SKColors.Gray];

        using var surface = SKSurface.Create(new SKImageInfo(width, height));
        using var paint = new SKPaint
        {
            Shader = SKShader.CreateLinearGradient(
                new SKPoint(0, 0), new SKPoint(0, height), colors, SKShaderTileMode.Clamp),
        };
        surface.Canvas.DrawRect(0, 0, width, height, paint);
        using var image = surface.Snapshot();
        using var data = image.Encode(SKEncodedImageFormat.Png, 100);
        return data.ToArray();
    }
}
