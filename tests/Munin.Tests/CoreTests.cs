/*
 * Unit tests of the core pieces: file-name templates, the profile and settings stores on disk,
 * secret protection, the folder and FTP destinations, and DocumentWriter's three formats. The TIFF
 * output is checked by walking its image directories by hand.
 */
using System.Text;
using System.Text.RegularExpressions;
using Munin.Core.Destinations;
using Munin.Core.Naming;
using Munin.Core.Profiles;
using Munin.Core.Settings;
using Munin.Scanning;
using SkiaSharp;

namespace Munin.Tests;

public class CoreTests
{
    /// <summary>
    /// Tokens match in any case and take format specs, {counter} pads to three digits by default,
    /// and unknown or unclosed tokens stay literal.
    /// </summary>
    [Theory]
    [InlineData("{profile}_{date}_{counter}", "Invoices_2026-03-04_007")]
    [InlineData("{DATE:yyyyMMdd}-{Time}-{counter:0}", "20260304-050607-7")]
    [InlineData("{unknown}_{profile", "{unknown}_{profile")]
    public void FileNameTemplate_expands_tokens(string template, string expected) =>
        Assert.Equal(expected, FileNameTemplate.Expand(template, "Invoices", 7, new DateTimeOffset(2026, 3, 4, 5, 6, 7, TimeSpan.Zero)));

    [Fact]
    public void ProfileStore_saves_lists_sorted_skips_invalid_and_deletes()
    {
        var store = new ProfileStore(Directory.CreateTempSubdirectory().FullName);
        store.Save(ScanProfile.Default with { Name = "beta", Dpi = 600 });
        store.Save(ScanProfile.Default with { Name = "Alpha" });
        // A file that is not valid JSON is skipped by LoadAll rather than failing it.
        File.WriteAllText(Path.Combine(store.Directory, "broken.json"), "{ not json");

        Assert.Equal(600, store.Load("beta")!.Dpi);
        Assert.Equal(["Alpha", "beta"], store.LoadAll().Select(p => p.Name));
        Assert.True(store.Delete("beta"));
        // A second delete of the same name reports false.
        Assert.False(store.Delete("beta"));
        Assert.Null(store.Load("beta"));
    }

    [Fact]
    public void SettingsStore_round_trips_and_gives_null_for_a_malformed_file()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        var store = new SettingsStore(dir);
        Assert.Null(store.Load());
        var settings = new AppSettings { LastDeviceId = "dev", Ftp = new FtpSettings { Host = "h", Port = 2121 } };
        store.Save(settings);
        // The round trip compares the records by value.
        Assert.Equal(settings, store.Load());

        File.WriteAllText(Path.Combine(dir, "settings.json"), "{");
        Assert.Null(store.Load());
    }

    [Fact]
    public void ProtectedSecret_round_trips_and_gives_empty_for_a_tampered_value()
    {
        string stored = ProtectedSecret.Protect("s3cret");
        Assert.NotEqual("s3cret", stored);
        Assert.Equal("s3cret", ProtectedSecret.Unprotect(stored));
        // Input that is not valid base64 gives an empty string, not an exception.
        Assert.Equal("", ProtectedSecret.Unprotect("%not base64%"));
    }

    [Fact]
    public async Task FolderDestination_writes_into_a_folder_it_creates()
    {
        // Neither nested folder exists before the send.
        string folder = Path.Combine(Directory.CreateTempSubdirectory().FullName, "a", "b");
        await new FolderDestination(folder).SendAsync(new OutputDocument("x.pdf", "application/pdf", [1, 2, 3]));
        Assert.Equal([1, 2, 3], File.ReadAllBytes(Path.Combine(folder, "x.pdf")));
    }

    /// <summary>
    /// The directory is trimmed and joined with a single slash; an empty or root directory gives a
    /// root path.
    /// </summary>
    [Theory]
    [InlineData(" /scans/ ", "/scans/a.pdf")]
    [InlineData("", "/a.pdf")]
    [InlineData("/", "/a.pdf")]
    public void FtpDestination_RemotePath_joins_without_doubled_separator(string directory, string expected) =>
        Assert.Equal(expected, FtpDestination.RemotePath(directory, "a.pdf"));

    [Fact]
    public void DocumentWriter_writes_each_format_with_names_counted_over_the_run()
    {
        // At 10 dpi an A4 page is 83x117 pixels (210 / 25.4 × 10 = 82.7 rounds to 83); at 20 dpi
        // it is 165x234.
        byte[][] pages = [SampleImages.A4(10, false), SampleImages.A4(20, true)];
        var writer = new DocumentWriter();
        var profile = ScanProfile.Default with { Name = "Scan", FileNameTemplate = "{profile}-{counter:0}" };

        var pdf = Assert.Single(writer.Write(pages, profile));
        Assert.Equal("Scan-1.pdf", pdf.SuggestedFileName);
        // One "/Type /Page" per image; \b keeps "/Type /Pages" out of the count.
        Assert.Equal(2, Regex.Matches(Encoding.Latin1.GetString(pdf.Content), @"/Type /Page\b").Count);

        var tiff = Assert.Single(writer.Write(pages, profile with { OutputFormat = "Tiff" }));
        Assert.Equal("Scan-2.tif", tiff.SuggestedFileName);
        // The white-topped gradient starts light and the reversed, grey-topped one does not.
        Assert.Equal([(83, 117, true), (165, 234, false)], TiffPages(tiff.Content));

        var jpegs = writer.Write(pages, profile with { OutputFormat = "Jpeg" });
        Assert.Equal(["Scan-3.jpg", "Scan-4.jpg"], jpegs.Select(d => d.SuggestedFileName));
        // JPEG keeps the source pixel width.
        Assert.Equal(165, SKBitmap.DecodeBounds(jpegs[1].Content).Width);
    }

    /// <summary>Width, height and whether the first pixel is light, for each page, following the directory chain.</summary>
    private static List<(uint, uint, bool)> TiffPages(byte[] tiff)
    {
        var pages = new List<(uint, uint, bool)>();
        // Bytes 4–7 hold the offset of the first directory; a zero link ends the chain.
        for (int ifd = BitConverter.ToInt32(tiff, 4); ifd != 0;)
        {
            int count = BitConverter.ToUInt16(tiff, ifd);
            var tags = Enumerable.Range(0, count).ToDictionary(
                i => BitConverter.ToUInt16(tiff, ifd + 2 + i * 12), i => BitConverter.ToUInt32(tiff, ifd + 10 + i * 12));
            // Uncompressed RGB means the strip byte count is width × height × 3.
            Assert.Equal(tags[256] * tags[257] * 3, tags[279]);
            // The first strip byte is the red of the top-left pixel: 255 for white passes the 200
            // threshold, 128 for grey does not.
            pages.Add((tags[256], tags[257], tiff[tags[273]] > 200));
            // The link to the next directory follows the last entry.
            ifd = BitConverter.ToInt32(tiff, ifd + 2 + count * 12);
        }
        return pages;
    }
}
