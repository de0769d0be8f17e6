using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;

namespace Munin.App.Converters;

/// <summary>
/// Turns a page's image bytes into a bitmap decoded to the width of a page card; null stays null.
/// </summary>
public sealed class BytesToBitmapConverter : IValueConverter
{
    private const int CardWidth = 188;

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is byte[] bytes ? Bitmap.DecodeToWidth(new MemoryStream(bytes), CardWidth) : null;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
