/*
 * One scanned page: its index, image bytes and their MIME type.
 */
namespace Munin.Scanning;

public sealed record ScannedPage(int Index, byte[] ImageData, string MimeType);
