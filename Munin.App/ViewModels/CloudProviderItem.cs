using System.Text.Json.Nodes;

using CommunityToolkit.Mvvm.ComponentModel;

namespace Munin.App.ViewModels;

/// <summary>
/// A cloud provider entry with its key, display name and whether it is connected.
/// </summary>
public partial class CloudProviderItem : ObservableObject
{
    public CloudProviderItem(string key, string display)
    {
        Key = key;
        Display = display;
    }

    public string Key { get; }
    public string Display { get; }

    /// <summary>One entry of the cloud server's list: {"key", "display", "connected"}.</summary>
    public static CloudProviderItem FromJson(JsonNode entry) =>
        new((string)entry["key"]!, (string)entry["display"]!) { Connected = (bool?)entry["connected"] == true };

    [ObservableProperty]
    private bool connected;
}
