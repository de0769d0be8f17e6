namespace Munin.Core;

/// <summary>
/// Keys of the send destinations, as <see cref="Profiles.ScanProfile.DestinationKind"/> names them.
/// </summary>
public static class DestinationKeys
{
    public const string FolderKey = "Folder";
}
