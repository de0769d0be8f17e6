namespace Munin.Core.Destinations;

/// <summary>
/// The output of one completed scan — exactly what <see cref="IDestination.SendAsync"/> consumes:
/// a suggested file name (base name without path), its MIME type, and the file bytes.
/// </summary>
public sealed record OutputDocument(
    string SuggestedFileName,
    string MimeType,
    byte[] Content);
