/*
 * Saves, loads, lists and deletes scan profiles as indented camel-case JSON, one file per profile,
 * in a directory the constructor creates. Load, Save and Delete find a profile's file through
 * PathFor, while LoadAll reads every JSON file in the directory.
 */
using System.Text.Json;

namespace Munin.Core.Profiles;

/// <summary>
/// One <see cref="ScanProfile"/> per JSON file in
/// <c>%AppData%/Munin/profiles</c>. File-per-profile keeps saving and
/// deleting independent.
/// </summary>
public sealed class ProfileStore
{
    private static readonly JsonSerializerOptions Json = new()
    {
        WriteIndented = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
    };

    private readonly string _dir;

    public ProfileStore(string? directory = null)
    {
        _dir = directory ?? DefaultDirectory();
        System.IO.Directory.CreateDirectory(_dir);
    }

    public string Directory => _dir;

    public static string DefaultDirectory() =>
        Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "Munin", "profiles");

    /// <summary>Every parseable profile, sorted by name. Files with invalid
    /// JSON are skipped rather than failing the whole list.</summary>
    public IReadOnlyList<ScanProfile> LoadAll()
    {
        var list = new List<ScanProfile>();
        foreach (string file in System.IO.Directory.EnumerateFiles(_dir, "*.json"))
        {
            // Only JsonException is caught, so an unreadable file still throws and aborts the
            // whole list.
            try
            {
                var p = JsonSerializer.Deserialize<ScanProfile>(File.ReadAllText(file), Json);
                if (p is not null)
                    list.Add(p);
            }
            catch (JsonException)
            {
            }
        }

        return list.OrderBy(p => p.Name, StringComparer.OrdinalIgnoreCase).ToList();
    }

    public ScanProfile? Load(string name)
    {
        string path = PathFor(name);
        if (!File.Exists(path))
            return null;
        // Unlike LoadAll, invalid JSON here throws instead of being skipped.
        return JsonSerializer.Deserialize<ScanProfile>(File.ReadAllText(path), Json);
    }

    public void Save(ScanProfile profile) =>
        File.WriteAllText(PathFor(profile.Name),
                          JsonSerializer.Serialize(profile, Json));

    public bool Delete(string name)
    {
        string path = PathFor(name);
        if (!File.Exists(path))
            return false;
        File.Delete(path);
        return true;
    }

    private string PathFor(string name) =>
        Path.Combine(_dir, Sanitize(name) + ".json");

    /// <summary>
    /// Replaces characters invalid in file names with '_' and trims, e.g. "  a/b " becomes "a_b"; a
    /// blank result becomes "profile". Distinct names such as "a/b" and "a_b" thus map to one file,
    /// which Save overwrites.
    /// </summary>
    private static string Sanitize(string name)
    {
        char[] invalid = Path.GetInvalidFileNameChars();
        string safe = new(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        return string.IsNullOrWhiteSpace(safe) ? "profile" : safe.Trim();
    }
}
