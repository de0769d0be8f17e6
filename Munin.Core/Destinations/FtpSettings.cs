namespace Munin.Core.Destinations;

/// <summary>
/// Connection details for the FTP/FTPS destination, stored once as a single app-wide
/// value (not per-profile) — one scanner, one place to upload; profiles only pick <see cref="Munin.Core.Profiles.ScanProfile.DestinationKind"/>.
/// </summary>
public sealed record FtpSettings
{
    public string Host { get; init; } = "";
    /// <summary>
    /// 21 is the standard FTP control port, and explicit FTPS also starts there, so switching
    /// UseFtps needs no port change.
    /// </summary>
    public int Port { get; init; } = 21;

    /// <summary>true = FTPS (explicit TLS); false = plain FTP. Defaults to FTPS — plain FTP sends credentials in the clear.</summary>
    public bool UseFtps { get; init; } = true;

    public string Username { get; init; } = "";
    public string Password { get; init; } = "";

    /// <summary>Remote directory the scan file is uploaded into; defaults to the server root.</summary>
    public string RemoteDirectory { get; init; } = "/";
}
