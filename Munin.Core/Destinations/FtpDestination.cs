using FluentFTP;

namespace Munin.Core.Destinations;

/// <summary>
/// Uploads the scanned document to a plain FTP or FTPS (explicit TLS) server via FluentFTP.
/// A fresh connection is made per Send — scans are minutes apart, so holding a long-lived
/// connection open would just hit server-side idle timeouts. Server certificates go through
/// normal validation.
/// </summary>
public sealed class FtpDestination : IDestination
{
    private readonly FtpSettings _settings;

    public FtpDestination(FtpSettings settings)
    {
        _settings = settings;
    }

    public string Kind => _settings.UseFtps ? "FTPS" : "FTP";

    /// <summary>
    /// Remote path for an upload: the trimmed directory (defaults to the server root) joined
    /// with the file name with no doubled separator. Pure — no connection needed — so it's
    /// trivially unit-testable.
    /// </summary>
    public static string RemotePath(string directory, string fileName)
    {
        // Example: " /scans/ " gives "/scans/a.pdf", and "" or "/" gives "/a.pdf". A null
        // directory throws here.
        string dir = directory.Trim();
        if (dir.Length == 0) dir = "/";
        return dir.TrimEnd('/') + "/" + fileName;
    }

    public async Task SendAsync(OutputDocument document, CancellationToken ct = default)
    {
        var config = new FtpConfig
        {
            EncryptionMode = _settings.UseFtps ? FtpEncryptionMode.Explicit : FtpEncryptionMode.None,
            ValidateAnyCertificate = false
        };

        // await using disposes the client on every exit, including the IOException below, which
        // skips Disconnect.
        await using var client = new AsyncFtpClient(_settings.Host, _settings.Username, _settings.Password, _settings.Port, config);

        await client.AutoConnect(ct);

        string remotePath = RemotePath(_settings.RemoteDirectory, document.SuggestedFileName);

        // Overwrite replaces a remote file with the same name, so uniqueness rests on the file
        // name. createRemoteDir makes a missing directory first.
        var status = await client.UploadBytes(document.Content, remotePath,
            FtpRemoteExists.Overwrite, createRemoteDir: true, token: ct);

        // Only Failed throws; any other status counts as success.
        if (status == FtpStatus.Failed)
        {
            throw new System.IO.IOException($"FTP upload of '{document.SuggestedFileName}' failed.");
        }

        await client.Disconnect(ct);
    }
}
