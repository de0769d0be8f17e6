/*
 * Sets up the desktop app. On a classic desktop lifetime it builds the main view model from a
 * FakeScannerService and the default settings and profile stores, and sets that model on the main
 * window.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Munin.App.ViewModels;
using Munin.App.Views;
using Munin.Core.Profiles;
using Munin.Core.Settings;
using Munin.Scanning;

namespace Munin.App;

public partial class App : Application
{
    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            var viewModel = new MainWindowViewModel(new FakeScannerService(), new SettingsStore(), new ProfileStore());
            desktop.MainWindow = new MainWindow { DataContext = viewModel };
            // This call is not awaited, so the window opens before devices and cloud providers
            // arrive.
            _ = viewModel.LoadAsync();
        }
        base.OnFrameworkInitializationCompleted();
    }
}
