/*
 * Immutable scan settings in which only Device must be set; every other option has a default, such
 * as WIA, color, 300 dpi and duplex.
 */
namespace Munin.Scanning;

public sealed record ScanRequest
{
    public required ScannerDevice Device { get; init; }
    public ScanDriver Driver { get; init; } = ScanDriver.Wia;
    public ColorMode ColorMode { get; init; } = ColorMode.Color;
    public int Dpi { get; init; } = 300;
    public PaperSide Side { get; init; } = PaperSide.Duplex;
    /// <summary>
    /// Left null unless set; unlike the other options, it has no default.
    /// </summary>
    public int? Brightness { get; init; }
    public int? Contrast { get; init; }
    public PageSizeOption PageSize { get; init; } = PageSizeOption.Auto;
    public bool AutoDeskew { get; init; } = true;
    public bool ExcludeBlankPages { get; init; } = true;
}
