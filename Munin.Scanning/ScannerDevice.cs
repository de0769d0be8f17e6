namespace Munin.Scanning;

/// <summary>
/// IsRavenGo stays false unless both VendorId and ProductId are present.
/// </summary>
public sealed record ScannerDevice(
    string Id,
    string Name,
    int? VendorId = null,
    int? ProductId = null)
{
    /// <summary>True when the vendor/product IDs match a Canon RAVEN GO model.</summary>
    public bool IsRavenGo =>
        VendorId is { } vid && ProductId is { } pid && RavenGo.IsRavenGo(vid, pid);

    public string DisplayName => Name.Replace('_', ' ');
}
