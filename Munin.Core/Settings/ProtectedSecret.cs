using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Munin.Core.Settings;

/// <summary>
/// Protects small secrets (FTP passwords, SSH key passphrases) for storage
/// under <c>%AppData%</c>. On Windows this wraps <see cref="ProtectedData"/>
/// with a DPAPI scope, so a stolen settings file cannot be read on another
/// account or machine. Elsewhere (no DPAPI) the value round-trips as plain
/// base64.
/// </summary>
public static class ProtectedSecret
{
    /// <summary>
    /// Protect and Unprotect must use the same entropy. Changing it makes every stored Windows
    /// secret unreadable, and Unprotect then returns "".
    /// </summary>
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("munin-secret-v1");

    public static string Protect(string plain)
    {
        // An empty secret stays empty, so an unset value is stored as "" and not as an encrypted
        // blob.
        if (plain.Length == 0)
            return "";
        byte[] data = Encoding.UTF8.GetBytes(plain);
        // On other platforms the bytes are only base64-encoded, so the stored text decodes
        // straight back to the secret.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            data = ProtectedData.Protect(data, Entropy, DataProtectionScope.CurrentUser);
        return Convert.ToBase64String(data);
    }

    public static string Unprotect(string stored)
    {
        if (stored.Length == 0)
            return "";
        try
        {
            byte[] data = Convert.FromBase64String(stored);
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                data = ProtectedData.Unprotect(data, Entropy, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(data);
        }
        catch (Exception ex) when (ex is FormatException or CryptographicException)
        {
            // Tampered or cross-machine value – treat as "no secret stored".
            return "";
        }
    }
}
