/*
 * Simulates a scanner by listing one fixed device and streaming generated PNG pages sheet by
 * sheet, with a short cancellable delay before each sheet. Both sides come from SampleImages.A4 at
 * the clamped resolution, and one page index runs across fronts and backs.
 */
using System.Runtime.CompilerServices;

namespace Munin.Scanning;

/// <summary>
/// Deterministic fake device. Useful for demos and tests. Produces
/// A4-shaped sample pages, with a reversed gradient on the back of
/// alternate duplex sheets.
/// </summary>
public sealed class FakeScannerService : IScannerService
{
    /// <summary>
    /// Counts sheets, not pages: a duplex scan yields twice this many, and zero or a negative value
    /// yields nothing.
    /// </summary>
    private readonly int _pageCount;

    public FakeScannerService(int pageCount = 3)
    {
        _pageCount = pageCount;
    }

    public Task<IReadOnlyList<ScannerDevice>> ListDevicesAsync(
        ScanDriver driver = ScanDriver.PlatformDefault,
        CancellationToken ct = default)
        => Task.FromResult<IReadOnlyList<ScannerDevice>>([
            new ScannerDevice(
                Id: "fake:raven-go",
                Name: "Raven Go (simulated)",
                VendorId: RavenGo.VendorId,
                ProductId: RavenGo.ProductId),
        ]);

    public async IAsyncEnumerable<ScannedPage> ScanAsync(
        ScanRequest request,
        [EnumeratorCancellation] CancellationToken ct = default)
    {
        // Out-of-range resolutions are clamped rather than rejected, so 1200 becomes 600 and 50
        // becomes 75.
        var dpi = Math.Clamp(request.Dpi, 75, 600);
        var pageIndex = 0;
        var sheet = 0;
        while (sheet < _pageCount)
        {
            ct.ThrowIfCancellationRequested();

            await Task.Delay(10, ct);
            yield return new ScannedPage(
                Index: pageIndex++,
                ImageData: SampleImages.A4(dpi, reverseGradient: false),
                MimeType: "image/png");

            if (request.Side == PaperSide.Duplex)
            {
                // Even sheets get the reversed back, so three duplex sheets give indices 0 to 5,
                // with pages 1 and 5 reversed.
                var reverse = sheet % 2 == 0;
                yield return new ScannedPage(
                    Index: pageIndex++,
                    ImageData: SampleImages.A4(dpi, reverseGradient: reverse),
                    MimeType: "image/png");
            }

            sheet++;
        }
    }
}
