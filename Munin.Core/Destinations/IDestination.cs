namespace Munin.Core.Destinations;

/// <summary>
/// Where a finished <see cref="OutputDocument"/> goes: a folder or an FTP/FTPS server.
/// </summary>
public interface IDestination
{
    string Kind { get; }

    Task SendAsync(OutputDocument document, CancellationToken ct = default);
}
