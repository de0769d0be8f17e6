using Avalonia;
using Avalonia.Controls;
using Ellipse = Avalonia.Controls.Shapes.Ellipse;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using CommunityToolkit.Mvvm.Input;
using FluentFTP;
using Munin.App.ViewModels;
using Munin.App.Views;
using Munin.Core.Settings;
using Munin.Core.Profiles;
using Munin.Scanning;

[assembly: AvaloniaTestApplication(typeof(Munin.Tests.AppTests))]

namespace Munin.Tests;

/// <summary>
/// This class is also the headless test application named by the assembly attribute, through
/// BuildAvaloniaApp.
/// </summary>
public class AppTests
{
    // The stand-in's address (stubs/cloud-server.mjs), set in each test's settings.
    private const string CloudUrl = "http://127.0.0.1:3000";

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App.App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    private static MainWindowViewModel NewViewModel(string dir, string cloudUrl = CloudUrl)
    {
        // The settings file is written only the first time a folder is used, so a second model
        // over the same folder keeps what the first one saved.
        if (!File.Exists(Path.Combine(dir, "settings.json")))
            new SettingsStore(dir).Save(new AppSettings { CloudServerUrl = cloudUrl });
        // Two sheets give four pages when Duplex is on and two when it is off.
        return new(new FakeScannerService(pageCount: 2), new SettingsStore(dir), new ProfileStore(Path.Combine(dir, "profiles")));
    }

    /// <summary>Lists the devices, chooses the simulated one and scans two duplex sheets at 75 dpi.</summary>
    private static async Task<MainWindowViewModel> Scanned(string dir)
    {
        var vm = NewViewModel(dir);
        await vm.LoadAsync();
        vm.SelectedDevice = vm.Devices[0];
        // The dpi is set through the profile wrapper before scanning, so the pages are made at 75
        // dpi.
        vm.Dpi = 75;
        await vm.ScanCommand.ExecuteAsync(null);
        return vm;
    }

    [AvaloniaFact]
    public async Task Window_card_buttons_and_connect_button_run_their_commands()
    {
        var vm = await Scanned(Directory.CreateTempSubdirectory().FullName);
        var window = new MainWindow { DataContext = vm };
        window.Show();
        // Runs pending dispatcher work so that layout and bindings create the card images.
        Dispatcher.UIThread.RunJobs();
        // Four duplex pages give four cards, each with a decoded bitmap.
        Assert.Equal(4, window.GetVisualDescendants().OfType<Image>().Count(image => image.Source is not null));

        IEnumerable<Button> Buttons()
        {
            Dispatcher.UIThread.RunJobs();
            return window.GetVisualDescendants().OfType<Button>();
        }
        void Press(string tip, int card)
        {
            // Buttons are found by tooltip; ElementAt picks the button on the n-th card in visual
            // order.
            var button = Buttons().Where(b => Equals(ToolTip.GetTip(b), tip)).ElementAt(card);
            Assert.NotNull(((PathIcon)button.Content!).Data);
            button.Command!.Execute(button.CommandParameter);
        }
        var first = vm.Pages[0];
        Press("Move later", 0);
        Assert.Same(first, vm.Pages[1]);
        Press("Move earlier", 1);
        Assert.Same(first, vm.Pages[0]);
        Press("Rotate 90°", 0);
        // Expects the rotated card to report width and height swapped, at 877x620.
        Assert.Equal("877x620", first.Info);
        Press("Delete page", 0);
        // Three pages remain after the delete, renumbered from 1.
        Assert.Equal([1, 2, 3], vm.Pages.Select(p => p.PageNumber));
        Assert.DoesNotContain(first, vm.Pages);

        // The connect button is found by its provider data context rather than by text.
        var connect = Buttons().Single(b => b.DataContext is CloudProviderItem { Key: "gdrive" });
        await ((IAsyncRelayCommand)connect.Command!).ExecuteAsync(connect.CommandParameter);
        Dispatcher.UIThread.RunJobs();
        var dot = ((Panel)connect.Parent!).Children.OfType<Ellipse>().Single();
        // The status dot beside the button takes the "connected" class from the provider's
        // Connected flag.
        Assert.Contains("connected", dot.Classes);
    }

    [Fact]
    public async Task Scan_needs_a_device_pages_stop_at_the_ends_and_a_new_scan_replaces_them()
    {
        var vm = NewViewModel(Directory.CreateTempSubdirectory().FullName);
        // LoadAsync was never called, so no device is selected.
        await vm.ScanCommand.ExecuteAsync(null);
        Assert.Equal("No scanner chosen.", vm.Status);

        vm = await Scanned(Directory.CreateTempSubdirectory().FullName);
        var pages = vm.Pages.ToList();
        vm.MovePageUpCommand.Execute(pages[0]);
        vm.MovePageDownCommand.Execute(pages[3]);
        // Moving the first page earlier and the last page later leave the order as it was.
        Assert.Equal(pages, vm.Pages);

        vm.Duplex = false;
        await vm.ScanCommand.ExecuteAsync(null);
        // Simplex halves the page count, and the new scan replaces the old cards.
        Assert.Equal([1, 2], vm.Pages.Select(p => p.PageNumber));
        Assert.DoesNotContain(pages[0], vm.Pages);
    }

    [Fact]
    public async Task Profiles_ftp_panel_and_last_choices_survive_a_restart()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        var vm = await Scanned(dir);
        // Nothing is saved yet, so only the built-in default is listed.
        Assert.Equal("Default", Assert.Single(vm.Profiles).Name);
        vm.ProfileName = "Office";
        vm.Dpi = 150;
        vm.SaveProfileCommand.Execute(null);
        vm.ProfileName = "Zed";
        // Saving under a new name adds a second profile; the list comes back sorted.
        vm.SaveProfileCommand.Execute(null);
        Assert.Equal(["Office", "Zed"], vm.Profiles.Select(p => p.Name));
        // Selecting Office loads its 150 dpi and stores it as the last profile.
        vm.SelectedProfile = vm.Profiles[0];
        vm.FtpHost = "ftp.invalid";
        vm.FtpPassword = "pw";

        // A second model over the same folder plays the part of a restart.
        var again = NewViewModel(dir);
        await again.LoadAsync();
        Assert.Equal(("Office", 150, "ftp.invalid"), (again.SelectedProfile!.Name, again.Dpi, again.FtpHost));
        Assert.Equal("fake:raven-go", again.SelectedDevice?.Id);
        // Only the protected password reaches the settings file.
        Assert.Equal(ProtectedSecret.Protect("pw"), new SettingsStore(dir).Load()!.Ftp.Password);

        // Deletes the selected Office, leaving Zed.
        again.DeleteProfileCommand.Execute(null);
        Assert.Equal(["Zed"], again.Profiles.Select(p => p.Name));
    }

    [Fact]
    public async Task Send_to_a_folder_writes_the_document_or_says_why_not()
    {
        var vm = await Scanned(Directory.CreateTempSubdirectory().FullName);
        // The default profile sends to a folder but has no target, so sending stops here.
        await vm.SendCommand.ExecuteAsync(null);
        Assert.Equal("No folder chosen to send to.", vm.Status);

        vm.DestinationTarget = Path.Combine(Directory.CreateTempSubdirectory().FullName, "out");
        vm.FileNameTemplate = "{profile}-{counter}";
        vm.OutputFormat = "Jpeg";
        await vm.SendCommand.ExecuteAsync(null);
        // JPEG makes one file per page, and {counter} pads to three digits; the send creates the
        // out folder.
        Assert.Equal(["Default-001.jpg", "Default-002.jpg", "Default-003.jpg", "Default-004.jpg"],
            Directory.GetFiles(vm.DestinationTarget).Select(Path.GetFileName).Order());

        while (vm.Pages.Count > 0)
            vm.DeletePageCommand.Execute(vm.Pages[0]);
        await vm.SendCommand.ExecuteAsync(null);
        Assert.Equal("No pages to send.", vm.Status);
    }

    [Fact]
    public async Task Send_by_ftp_uploads_to_the_server_and_reports_a_refused_connection()
    {
        var vm = await Scanned(Directory.CreateTempSubdirectory().FullName);
        vm.DestinationKind = "Ftp";
        vm.FileNameTemplate = "ftp-test-{counter}";
        (vm.FtpHost, vm.FtpPort, vm.FtpUseFtps, vm.FtpUsername, vm.FtpPassword, vm.FtpRemoteDirectory) =
            ("127.0.0.1", 1, false, "munin", "munin", "/inbox");
        await vm.SendCommand.ExecuteAsync(null);
        Assert.Contains("refused", vm.Status);

        vm.FtpPort = 2121;
        await vm.SendCommand.ExecuteAsync(null);
        // The name ends in 002 because the refused send had already used counter 1.
        Assert.Equal("Sent ftp-test-002.pdf by FTP.", vm.Status);
        await using var client = new AsyncFtpClient("127.0.0.1", "munin", "munin", 2121);
        await client.Connect();
        Assert.True(await client.FileExists("/inbox/ftp-test-002.pdf"));
    }

    [Fact]
    public async Task Cloud_providers_load_connect_one_and_report_errors()
    {
        var vm = NewViewModel(Directory.CreateTempSubdirectory().FullName);
        await vm.LoadAsync();
        Assert.Contains(vm.CloudProviders, p => (p.Key, p.Display) == ("dropbox", "Dropbox"));
        var provider = vm.CloudProviders.Single(p => p.Key == "onedrive");
        await vm.ConnectCommand.ExecuteAsync(provider);
        Assert.True(provider.Connected);
        // Connecting one provider leaves the others unchanged.
        Assert.False(vm.CloudProviders.Single(p => p.Key == "dropbox").Connected);

        var unknown = new CloudProviderItem("nope", "Nope");
        await vm.ConnectCommand.ExecuteAsync(unknown);
        Assert.False(unknown.Connected);
        // An unknown key gets a 404 and stays disconnected.
        Assert.Contains("404", vm.Status);

        // Nothing answers on port 9, so providers stay empty and Status explains why.
        var offline = NewViewModel(Directory.CreateTempSubdirectory().FullName, "http://127.0.0.1:9");
        await offline.LoadAsync();
        Assert.Empty(offline.CloudProviders);
        Assert.Contains("cannot be reached", offline.Status);
    }
}
