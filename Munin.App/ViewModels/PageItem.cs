using CommunityToolkit.Mvvm.ComponentModel;
using SkiaSharp;

namespace Munin.App.ViewModels;

/// <summary>
/// One scanned page as a card shows it: its image bytes, its place in the document and its pixel
/// size.
/// </summary>
public partial class PageItem : ObservableObject
{
    public PageItem(byte[] thumbnail) => this.thumbnail = thumbnail;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Info))]
    private byte[] thumbnail;

    [ObservableProperty]
    private int pageNumber;

    public string Info
    {
        get
        {
            var info = SKBitmap.DecodeBounds(Thumbnail);
            return $"{info.Width}x{info.Height}";
        }
    }

    /// <summary>Turns the image itself 90 degrees clockwise, so width and height swap.</summary>
    public void Rotate()
    {
        using var source = SKBitmap.Decode(Thumbnail);
        using var rotated = new SKBitmap(source.Height, source.Width);
        using (var canvas = new SKCanvas(rotated))
        {
            canvas.Translate(rotated.Width, 0);
            canvas.RotateDegrees(90);
            canvas.DrawBitmap(source, 0, 0);
        }
        Thumbnail = rotated.Encode(SKEncodedImageFormat.Png, 100).ToArray();
    }
}
