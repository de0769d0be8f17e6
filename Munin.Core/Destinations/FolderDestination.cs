/*
 * Writes each document's bytes into one fixed folder, creating the folder when needed and naming
 * the file from the document's suggested name.
 */
namespace Munin.Core.Destinations;

public sealed class FolderDestination : IDestination
{
    private readonly string _folder;

    public FolderDestination(string folder)
    {
        _folder = folder;
    }

    public string Kind => "Folder";
    public string FolderPath => _folder;

    public async Task SendAsync(OutputDocument document, CancellationToken ct = default)
    {
        Directory.CreateDirectory(_folder);
        var path = Path.Combine(_folder, document.SuggestedFileName);
        // WriteAllBytesAsync overwrites any existing file at this path.
        await File.WriteAllBytesAsync(path, document.Content, ct);
    }
}
