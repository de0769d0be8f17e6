namespace Munin.Scanning;

/// <summary>
/// A scanner driver: lists the attached devices and streams the pages of one scan.
/// </summary>
public interface IScannerService
{
    Task<IReadOnlyList<ScannerDevice>> ListDevicesAsync(
        ScanDriver driver = ScanDriver.PlatformDefault,
        CancellationToken ct = default);

    IAsyncEnumerable<ScannedPage> ScanAsync(ScanRequest request, CancellationToken ct = default);
}
