using Munin.Core.Destinations;

namespace Munin.Core.Settings;

/// <summary>
/// Init-only record, so changed settings are made as copies with a `with` expression. When saved
/// JSON is read back, any property the file lacks keeps the default given here, so a file missing
/// some keys still loads.
/// </summary>
public sealed record AppSettings
{
    public string ColorMode { get; init; } = "Color";          // kCfgColorMode
    public int Dpi { get; init; } = 300;                        // kCfgResolution
    public bool Duplex { get; init; } = true;                   // kCfgSendDuplex
    public string OutputFormat { get; init; } = "Pdf";          // kCfgFileType: Jpeg | Pdf | Tiff
    public bool RemoveBlankPages { get; init; } = true;         // kCfgRemovePageRemovalBlankFace

    public string OutputFolder { get; init; } = "";             // kCfgSavePath
    public string FileNameTemplate { get; init; } = "{profile}_{date}_{counter}"; // kCfgFilePrefix

    public int Brightness { get; init; } = 0;                   // kCfgBrightness
    public int Contrast { get; init; } = 0;                     // kCfgContrast
    public string PaperSize { get; init; } = "Auto";            // kCfgPaperSize: A4|A5|Letter|Legal|Auto
    public string OcrLanguage { get; init; } = "eng";           // kCfgOcrLanguage, multiple languages joined by '+'
    public bool AutoCrop { get; init; } = false;                // kCfgPaperEdgeCorrection
    public bool Despeckle { get; init; } = false;               // kCfgNoisReduction
    public string DropoutColor { get; init; } = "None";         // kCfgBackDropOutColor: Off|None|Red|Green|Blue

    // Per-side overrides.
    public int FrontBrightness { get; init; } = 0;              // kCfgFrontBrightness
    public int FrontContrast { get; init; } = 0;                // kCfgFrontContrast
    public int RearBrightness { get; init; } = 0;               // kCfgBackBrightness
    public int RearContrast { get; init; } = 0;                 // kCfgBackContrast

    // Remembered selection so the tool restores it on startup.
    public string? LastDeviceId { get; init; }                  // kCfgLastDevicePortName
    public string? LastProfileName { get; init; }               // kCfgLastOffLineParamSetName

    // Send tab. Stored as raw strings so the Core model stays free of OS-specific types.
    public string Destination { get; init; } = DestinationKeys.FolderKey; // kCfgPSendDestination
    public string CloudServerUrl { get; init; } = "http://localhost:3000";
    public string UpdateFeedUrl { get; init; } = "";
    public string? AccountEmail { get; init; }
    public string EmailTo { get; init; } = "";                  // kCfgMailAddress
    public string SmsTo { get; init; } = "";

    // Per-destination options panels (kept here so switching destinations is lossless).
    public FtpSettings Ftp { get; init; } = new();
    public SftpSettings Sftp { get; init; } = new();
}
