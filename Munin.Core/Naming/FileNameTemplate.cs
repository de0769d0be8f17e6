using System.Text.RegularExpressions;

namespace Munin.Core.Naming;

/// <summary>
/// Expands filename templates with tokens. Supported tokens:
/// {profile}            profile name (rarely useful in filename)
/// {date:yyyy-MM-dd}    current date, optionally formatted (default yyyy-MM-dd)
/// {time:HHmmss}        current time, optionally formatted
/// {counter:000}        counter, optionally formatted (default 000)
/// </summary>
public static partial class FileNameTemplate
{
    /// <summary>
    /// Matches a word-character name with an optional format after the first colon; the format runs
    /// to the next closing brace, so it cannot itself contain one.
    /// </summary>
    [GeneratedRegex(@"\{(\w+)(?::([^}]+))?\}")]
    private static partial Regex TokenRegex();

    public static string Expand(
        string template,
        string profileName,
        int counter,
        DateTimeOffset? now = null)
    {
        var t = now ?? DateTimeOffset.Now;
        return TokenRegex().Replace(template, m =>
        {
            // Token names match case-insensitively, so {Date} and {DATE} behave like {date}.
            var name = m.Groups[1].Value.ToLowerInvariant();
            var fmt  = m.Groups[2].Success ? m.Groups[2].Value : null;
            // Formats use the current culture; an invalid format string throws FormatException out
            // of Expand.
            return name switch
            {
                "profile" => profileName,
                "date"    => t.ToString(fmt ?? "yyyy-MM-dd"),
                "time"    => t.ToString(fmt ?? "HHmmss"),
                "counter" => counter.ToString(fmt ?? "000"),
                _         => m.Value // unknown token: leave as-is
            };
        });
    }
}
