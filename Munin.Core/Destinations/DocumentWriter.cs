using Munin.Core.Naming;
using Munin.Core.Profiles;
using SkiaSharp;

namespace Munin.Core.Destinations;

/// <summary>
/// Turns page images, in order, into the documents of a profile's OutputFormat: "Pdf" one PDF with
/// a page per image, "Tiff" one multi-page TIFF, "Jpeg" one JPEG per page. The file-name counter
/// lives as long as the writer, starts at 1 and goes up by one per document.
/// </summary>
public sealed class DocumentWriter
{
    private int _counter;

    public IReadOnlyList<OutputDocument> Write(IReadOnlyList<byte[]> pages, ScanProfile profile) =>
        profile.OutputFormat switch
        {
            "Jpeg" => pages.Select(page => Document(profile, ".jpg", "image/jpeg", Jpeg(page, profile.JpegQuality))).ToList(),
            "Tiff" => [Document(profile, ".tif", "image/tiff", Tiff(pages))],
            _ => [Document(profile, ".pdf", "application/pdf", Pdf(pages, profile.Dpi))],
        };

    private OutputDocument Document(ScanProfile profile, string extension, string mimeType, byte[] content) =>
        new(FileNameTemplate.Expand(profile.FileNameTemplate, profile.Name, ++_counter) + extension, mimeType, content);

    private static byte[] Jpeg(byte[] page, int quality)
    {
        using var bitmap = SKBitmap.Decode(page);
        return bitmap.Encode(SKEncodedImageFormat.Jpeg, quality).ToArray();
    }

    /// <summary>Each page is sized from the image at the profile's dpi (72 points an inch).</summary>
    private static byte[] Pdf(IReadOnlyList<byte[]> pages, int dpi)
    {
        using var stream = new MemoryStream();
        using (var document = SKDocument.CreatePdf(stream))
        {
            float scale = 72f / dpi;
            foreach (var page in pages)
            {
                using var bitmap = SKBitmap.Decode(page);
                var canvas = document.BeginPage(bitmap.Width * scale, bitmap.Height * scale);
                canvas.Scale(scale);
                canvas.DrawBitmap(bitmap, 0, 0);
                document.EndPage();
            }
        }
        return stream.ToArray();
    }

    /// <summary>A baseline little-endian TIFF: per page one uncompressed RGB strip and one image
    /// directory, each directory linked from the one before.</summary>
    private static byte[] Tiff(IReadOnlyList<byte[]> pages)
    {
        using var stream = new MemoryStream();
        using var writer = new BinaryWriter(stream);
        writer.Write("II*\0"u8);
        long link = stream.Position;
        writer.Write(0u);
        foreach (var page in pages)
        {
            using var decoded = SKBitmap.Decode(page);
            using var bitmap = decoded.Copy(SKColorType.Rgba8888);
            byte[] rgba = bitmap.Bytes;
            byte[] rgb = new byte[bitmap.Width * bitmap.Height * 3];
            for (int i = 0, o = 0; o < rgb.Length; i += 4, o += 3)
                rgba.AsSpan(i, 3).CopyTo(rgb.AsSpan(o));

            uint strip = (uint)stream.Position;
            writer.Write(rgb);
            if (stream.Position % 2 == 1)
                writer.Write((byte)0);
            uint bitsPerSample = (uint)stream.Position;
            writer.Write([8, 0, 8, 0, 8, 0]);

            uint directory = (uint)stream.Position;
            stream.Position = link;
            writer.Write(directory);
            stream.Position = directory;
            // Tag, field type (3 = SHORT, 4 = LONG), count, value or offset; sorted by tag.
            (ushort, ushort, uint, uint)[] entries =
            [
                (256, 4, 1, (uint)bitmap.Width),
                (257, 4, 1, (uint)bitmap.Height),
                (258, 3, 3, bitsPerSample),
                (259, 3, 1, 1),
                (262, 3, 1, 2),
                (273, 4, 1, strip),
                (277, 3, 1, 3),
                (278, 4, 1, (uint)bitmap.Height),
                (279, 4, 1, (uint)rgb.Length),
            ];
            writer.Write((ushort)entries.Length);
            foreach (var (tag, type, count, value) in entries)
            {
                writer.Write(tag);
                writer.Write(type);
                writer.Write(count);
                writer.Write(value);
            }
            link = stream.Position;
            writer.Write(0u);
        }
        writer.Flush();
        return stream.ToArray();
    }
}
