namespace Munin.Scanning;

/// <summary>
/// USB ids of the Canon RAVEN GO scanners.
/// </summary>
public static class RavenGo
{
    public const int VendorId = 0x0638;
    public const int ProductId = 0x321A;

    public static bool IsRavenGo(int vendorId, int productId) =>
        vendorId == VendorId && productId == ProductId;
}
