/*
 * Drives the main window. It lists scanner devices and runs a scan into numbered page cards that
 * can be moved, rotated and deleted. It edits and stores scan profiles, keeps the app-wide FTP
 * panel, sends the pages as documents to a folder or by FTP, and lists and connects cloud
 * providers over HTTP. Settings load once in the constructor, and every later change goes through
 * SaveSettings, which replaces the in-memory copy and writes it to disk. The edited profile is an
 * immutable record, so each field setter swaps the whole Profile. LoadAsync must run after
 * construction to fill devices and providers.
 */
using System.Collections.ObjectModel;
using System.Text.Json.Nodes;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Munin.Core;
using Munin.Core.Destinations;
using Munin.Core.Profiles;
using Munin.Core.Settings;
using Munin.Scanning;

namespace Munin.App.ViewModels;

public partial class MainWindowViewModel : ObservableObject
{
    /// <summary>
    /// One client is shared by every instance for the cloud-server requests.
    /// </summary>
    private static readonly HttpClient Http = new();

    private readonly IScannerService _scanner;
    private readonly SettingsStore _settingsStore;
    private readonly ProfileStore _profileStore;
    /// <summary>
    /// The writer lives as long as the view model, so its file-name counter keeps rising over every
    /// send in one run, failed ones included.
    /// </summary>
    private readonly DocumentWriter _writer = new();
    private AppSettings _settings;
    /// <summary>
    /// The password typed in this run; it is never read back from settings, so the box starts empty
    /// after a restart.
    /// </summary>
    private string _ftpPassword = "";

    public MainWindowViewModel(IScannerService scanner, SettingsStore settingsStore, ProfileStore profileStore)
    {
        _scanner = scanner;
        _settingsStore = settingsStore;
        _profileStore = profileStore;
        _settings = settingsStore.Load() ?? new AppSettings();
        // Selecting the remembered profile already fires OnSelectedProfileChanged, which saves
        // settings again.
        LoadProfiles(_settings.LastProfileName);
    }

    public ObservableCollection<ScannerDevice> Devices { get; } = [];
    public ObservableCollection<ScanProfile> Profiles { get; } = [];
    public ObservableCollection<PageItem> Pages { get; } = [];
    public ObservableCollection<CloudProviderItem> CloudProviders { get; } = [];

    public static string[] ColorModes { get; } = ["BlackWhite", "Color"];
    public static string[] OutputFormats { get; } = ["Pdf", "Jpeg", "Tiff"];
    /// <summary>
    /// SendAsync treats any kind other than FolderKey as FTP.
    /// </summary>
    public static string[] DestinationKinds { get; } = [DestinationKeys.FolderKey, "Ftp"];

    [ObservableProperty]
    private ScannerDevice? selectedDevice;

    [ObservableProperty]
    private ScanProfile? selectedProfile;

    /// <summary>The profile being edited; the scan and the send use it.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ProfileName), nameof(ColorMode), nameof(Dpi), nameof(Duplex),
        nameof(OutputFormat), nameof(FileNameTemplate), nameof(DestinationKind), nameof(DestinationTarget))]
    private ScanProfile profile = ScanProfile.Default;

    [ObservableProperty]
    private string status = "";

    /// <summary>
    /// Each setter rebuilds the record with `with`; the new Profile raises change notices for all
    /// eight wrappers, but SelectedProfile and the stored file stay untouched until SaveProfile.
    /// </summary>
    public string ProfileName { get => Profile.Name; set => Profile = Profile with { Name = value }; }
    public string ColorMode { get => Profile.ColorMode; set => Profile = Profile with { ColorMode = value }; }
    public int Dpi { get => Profile.Dpi; set => Profile = Profile with { Dpi = value }; }
    public bool Duplex { get => Profile.Duplex; set => Profile = Profile with { Duplex = value }; }
    public string OutputFormat { get => Profile.OutputFormat; set => Profile = Profile with { OutputFormat = value }; }
    public string FileNameTemplate { get => Profile.FileNameTemplate; set => Profile = Profile with { FileNameTemplate = value }; }
    public string DestinationKind { get => Profile.DestinationKind; set => Profile = Profile with { DestinationKind = value }; }
    public string DestinationTarget { get => Profile.DestinationTarget; set => Profile = Profile with { DestinationTarget = value }; }

    // The app-wide FTP panel; every change is saved at once.
    public string FtpHost { get => _settings.Ftp.Host; set => SaveFtp(_settings.Ftp with { Host = value }); }
    public int FtpPort { get => _settings.Ftp.Port; set => SaveFtp(_settings.Ftp with { Port = value }); }
    public bool FtpUseFtps { get => _settings.Ftp.UseFtps; set => SaveFtp(_settings.Ftp with { UseFtps = value }); }
    public string FtpUsername { get => _settings.Ftp.Username; set => SaveFtp(_settings.Ftp with { Username = value }); }
    public string FtpRemoteDirectory { get => _settings.Ftp.RemoteDirectory; set => SaveFtp(_settings.Ftp with { RemoteDirectory = value }); }

    /// <summary>Only the protected form is kept in the settings; the box shows what was typed in this run.</summary>
    public string FtpPassword
    {
        get => _ftpPassword;
        set
        {
            _ftpPassword = value;
            // Settings hold only the protected form; SendAsync unprotects it into a copy just
            // before building the FTP destination.
            SaveFtp(_settings.Ftp with { Password = ProtectedSecret.Protect(value) });
        }
    }

    /// <summary>
    /// Devices load first, then providers. A provider failure only sets Status, while a
    /// device-listing exception comes out of this task.
    /// </summary>
    public async Task LoadAsync()
    {
        await RefreshDevicesAsync();
        await LoadCloudProvidersAsync();
    }

    [RelayCommand]
    private async Task RefreshDevicesAsync()
    {
        Devices.Clear();
        foreach (var device in await _scanner.ListDevicesAsync())
            Devices.Add(device);
        // This is null when no device has the remembered id, for example on a first run;
        // OnSelectedDeviceChanged then saves nothing.
        SelectedDevice = Devices.FirstOrDefault(d => d.Id == _settings.LastDeviceId);
    }

    partial void OnSelectedDeviceChanged(ScannerDevice? value)
    {
        if (value is not null)
            SaveSettings(_settings with { LastDeviceId = value.Id });
    }

    [RelayCommand]
    private async Task ScanAsync()
    {
        if (SelectedDevice is not { } device)
        {
            Status = "No scanner chosen.";
            return;
        }
        // Any Driver text other than TwainOnly or WiaOnly means the platform default. ColorMode
        // and PaperSize must name an enum member exactly, or Enum.Parse throws here, before the
        // try.
        var request = new ScanRequest
        {
            Device = device,
            Driver = Profile.Driver switch
            {
                "TwainOnly" => ScanDriver.Twain,
                "WiaOnly" => ScanDriver.Wia,
                _ => ScanDriver.PlatformDefault,
            },
            ColorMode = Enum.Parse<Munin.Scanning.ColorMode>(Profile.ColorMode),
            Dpi = Profile.Dpi,
            Side = Profile.Duplex ? PaperSide.Duplex : PaperSide.Simplex,
            PageSize = Enum.Parse<PageSizeOption>(Profile.PaperSize),
            AutoDeskew = Profile.Deskew,
            ExcludeBlankPages = Profile.RemoveBlankPages,
            Brightness = Profile.FrontBrightness,
            Contrast = Profile.FrontContrast,
        };
        // The old pages go first, so a scan that fails midway leaves only the pages streamed so
        // far.
        Pages.Clear();
        try
        {
            await foreach (var page in _scanner.ScanAsync(request))
                Pages.Add(new PageItem(page.ImageData) { PageNumber = Pages.Count + 1 });
            Status = $"Scanned {Pages.Count} pages from {device.DisplayName}.";
        }
        catch (Exception ex)
        {
            Status = ex.Message;
        }
    }

    [RelayCommand]
    private void MovePageUp(PageItem page) => MovePage(page, -1);

    [RelayCommand]
    private void MovePageDown(PageItem page) => MovePage(page, 1);

    [RelayCommand]
    private void RotatePage(PageItem page) => page.Rotate();

    [RelayCommand]
    private void DeletePage(PageItem page)
    {
        // Removal leaves a gap in the numbers, which Renumber closes.
        Pages.Remove(page);
        Renumber();
    }

    private void MovePage(PageItem page, int step)
    {
        int from = Pages.IndexOf(page);
        int to = from + step;
        // Moving the first page earlier (to = -1) or the last page later (to = Count) does
        // nothing, keeping both order and numbers.
        if (to < 0 || to >= Pages.Count)
            return;
        Pages.Move(from, to);
        Renumber();
    }

    private void Renumber()
    {
        // Page numbers always follow list order, starting at 1.
        for (int i = 0; i < Pages.Count; i++)
            Pages[i].PageNumber = i + 1;
    }

    private void LoadProfiles(string? selectName)
    {
        Profiles.Clear();
        var saved = _profileStore.LoadAll();
        // With no saved profiles the built-in default fills in, so Profiles always has an entry
        // for Profiles[0] below.
        foreach (var p in saved.Count > 0 ? saved : [ScanProfile.Default])
            Profiles.Add(p);
        // A null or unknown name falls back to the first profile; the store lists profiles sorted
        // by name.
        SelectedProfile = Profiles.FirstOrDefault(p => p.Name == selectName) ?? Profiles[0];
    }

    partial void OnSelectedProfileChanged(ScanProfile? value)
    {
        if (value is null)
            return;
        // Replaces the edited profile, so edits that were not saved are dropped.
        Profile = value;
        SaveSettings(_settings with { LastProfileName = value.Name });
    }

    [RelayCommand]
    private void SaveProfile()
    {
        // Saving stores the profile under its current name, so a rename makes a second entry
        // beside the old one; the reload then reselects it by that name.
        _profileStore.Save(Profile);
        LoadProfiles(Profile.Name);
        Status = $"Profile '{Profile.Name}' saved.";
    }

    [RelayCommand]
    private void DeleteProfile()
    {
        if (SelectedProfile is not { } chosen)
            return;
        _profileStore.Delete(chosen.Name);
        // After a delete the first remaining profile is selected, or the built-in default if none
        // is left.
        LoadProfiles(null);
        Status = $"Profile '{chosen.Name}' deleted.";
    }

    [RelayCommand]
    private async Task SendAsync()
    {
        if (Pages.Count == 0)
        {
            Status = "No pages to send.";
            return;
        }
        IDestination destination;
        if (Profile.DestinationKind == DestinationKeys.FolderKey)
        {
            if (string.IsNullOrWhiteSpace(Profile.DestinationTarget))
            {
                Status = "No folder chosen to send to.";
                return;
            }
            destination = new FolderDestination(Profile.DestinationTarget);
        }
        else
        {
            // Only this copy carries the plain password; _settings keeps the protected one.
            destination = new FtpDestination(_settings.Ftp with { Password = ProtectedSecret.Unprotect(_settings.Ftp.Password) });
        }
        try
        {
            // Pages go in their current order with their current, possibly rotated, bytes. The
            // counter advances here even if the send below then fails.
            var documents = _writer.Write(Pages.Select(p => p.Thumbnail).ToList(), Profile);
            // Documents are sent one at a time; an exception stops the rest.
            foreach (var document in documents)
                await destination.SendAsync(document);
            Status = $"Sent {string.Join(", ", documents.Select(d => d.SuggestedFileName))} by {destination.Kind}.";
        }
        catch (Exception ex)
        {
            // GetBaseException gives the innermost message, such as the socket error of a refused
            // FTP connection.
            Status = ex.GetBaseException().Message;
        }
    }

    private async Task LoadCloudProvidersAsync()
    {
        CloudProviders.Clear();
        try
        {
            // The server must answer with a JSON array. An HTTP error, bad JSON or a non-array all
            // end in the catch and leave the list empty.
            var providers = JsonNode.Parse(await Http.GetStringAsync($"{_settings.CloudServerUrl}/providers"))!.AsArray();
            foreach (var provider in providers)
                CloudProviders.Add(CloudProviderItem.FromJson(provider!));
        }
        catch (Exception ex)
        {
            Status = $"Cloud server {_settings.CloudServerUrl} cannot be reached: {ex.Message}";
        }
    }

    [RelayCommand]
    private async Task ConnectAsync(CloudProviderItem provider)
    {
        try
        {
            using var response = await Http.PostAsync($"{_settings.CloudServerUrl}/providers/{provider.Key}/connect", null);
            // A non-success reply, such as 404 for an unknown key, throws into the catch and
            // leaves Connected as it was.
            response.EnsureSuccessStatusCode();
            // Only a JSON true in "connected" counts; a missing key, null or false gives false.
            provider.Connected = (bool?)JsonNode.Parse(await response.Content.ReadAsStringAsync())?["connected"] == true;
            Status = $"{provider.Display}: {(provider.Connected ? "connected" : "not connected")}.";
        }
        catch (Exception ex)
        {
            Status = $"{provider.Display} could not be connected: {ex.Message}";
        }
    }

    private void SaveFtp(FtpSettings ftp) => SaveSettings(_settings with { Ftp = ftp });

    private void SaveSettings(AppSettings settings)
    {
        // The memory copy is set first, so the getters show the change even if the disk write
        // throws.
        _settings = settings;
        _settingsStore.Save(settings);
    }
}
