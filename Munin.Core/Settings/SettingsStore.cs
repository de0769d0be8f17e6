/*
 * Reads and writes AppSettings as indented camel-case JSON in a single settings.json, inside a
 * directory the constructor creates.
 */
using System.Text.Json;

namespace Munin.Core.Settings;

/// <summary>
/// Persists <see cref="AppSettings"/> as JSON under
/// <c>%AppData%/Munin/settings.json</c>.
/// </summary>
public sealed class SettingsStore
{
    private static readonly JsonSerializerOptions Json = new()
    {
        WriteIndented = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
    };

    private readonly string _path;

    public SettingsStore(string? directory = null)
    {
        string dir = directory
                     ?? Path.Combine(
                         Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                         "Munin");
        Directory.CreateDirectory(dir);
        _path = Path.Combine(dir, "settings.json");
    }

    public AppSettings? Load()
    {
        if (!File.Exists(_path))
            return null;
        // A missing file and malformed JSON both return null, so callers cannot tell them apart;
        // read errors other than JsonException still throw.
        try
        {
            return JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(_path), Json);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Each call replaces the whole file with the given settings.
    /// </summary>
    public void Save(AppSettings settings) =>
        File.WriteAllText(_path, JsonSerializer.Serialize(settings, Json));
}
