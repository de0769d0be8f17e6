namespace Munin.Core.Profiles;

/// <summary>
/// Immutable value: every setting is init-only, so edits make a copy via with, and two profiles
/// with equal settings compare equal.
/// </summary>
public sealed record ScanProfile
{
    /// <summary>
    /// required, so every object initializer must set Name, as Default does.
    /// </summary>
    public required string Name { get; init; }

    /// <summary>"BlackWhite" or "Color" — the two Fujitsu SDK values.</summary>
    public string ColorMode { get; init; } = "Color";
    public int Dpi { get; init; } = 300;
    public bool Duplex { get; init; } = true;

    /// <summary>"PlatformDefault", "TwainOnly" or "WiaOnly".</summary>
    public string Driver { get; init; } = "PlatformDefault";

    /// <summary>"A4" or "Auto" (Fujitsu's A4SIZEAUTOCROP).</summary>
    public string PaperSize { get; init; } = "Auto";

    // Post-processing — users can flip any of these off if a doc range is all color photos etc.
    public bool Deskew { get; init; } = true;
    /// <summary>
    /// Defaults to off, unlike the other clean-up flags.
    /// </summary>
    public bool AutoCrop { get; init; }
    public bool RemoveBlankPages { get; init; } = true;
    public bool AutoRotate { get; init; } = true;
    public int BlankPageThresholdPercent { get; init; } = 2;
    public bool Despeckle { get; init; }

    /// <summary>None, Red, Green, Blue — helps OCR read red/orange form fields reliably.</summary>
    public string DropoutColor { get; init; } = "None";

    // Per-side tone.
    public int FrontBrightness { get; init; }
    public int FrontContrast { get; init; }
    public int RearBrightness { get; init; }
    public int RearContrast { get; init; }

    // Output.
    public string OutputFormat { get; init; } = "Pdf";
    public string OcrLanguage { get; init; } = "eng";
    public int JpegQuality { get; init; } = 85;

    /// <summary>Tokens: {profile}, {date}, {time}, {counter}. Extension is appended by the
    /// writer based on OutputFormat.</summary>
    public string FileNameTemplate { get; init; } = "{profile}_{date}_{counter}";

    /// <summary>"Folder" or "Ftp" — see Destinations/.</summary>
    public string DestinationKind { get; init; } = "Folder";
    public string DestinationTarget { get; init; } = "";

    /// <summary>
    /// Builds a new instance on every read, so callers never share one object.
    /// </summary>
    public static ScanProfile Default => new() { Name = "Default", DestinationTarget = "" };
}
