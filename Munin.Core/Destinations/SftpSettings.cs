namespace Munin.Core.Destinations;

/// <summary>
/// Options panel of the SFTP destination, kept in <see cref="Munin.Core.Settings.AppSettings.Sftp"/>.
/// </summary>
public sealed record SftpSettings;
