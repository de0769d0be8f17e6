/*
 * Checks that the fake scanner offers one device and turns a two-sheet scan into four indexed
 * images of set width and brightness.
 */
using Munin.Scanning;
using SkiaSharp;

namespace Munin.Tests;

public class ScanningTests
{
    [Fact]
    public async Task FakeScanner_gives_two_images_a_sheet_at_clamped_dpi()
    {
        var scanner = new FakeScannerService(pageCount: 2);
        var device = Assert.Single(await scanner.ListDevicesAsync());
        Assert.True(device.IsRavenGo);

        var pages = await scanner.ScanAsync(new ScanRequest { Device = device, Dpi = 10 }).ToListAsync();

        // Two sheets give four images, front then back.
        Assert.Equal([0, 1, 2, 3], pages.Select(p => p.Index));
        // A 10 DPI request still yields 620-pixel-wide images.
        Assert.Equal(620, SKBitmap.DecodeBounds(pages[0].ImageData).Width);
        // Fronts start light; only the back of the first sheet has the reversed gradient.
        Assert.Equal([true, false, true, true], pages.Select(p => SKBitmap.Decode(p.ImageData).GetPixel(0, 0).Red > 200));
    }
}
