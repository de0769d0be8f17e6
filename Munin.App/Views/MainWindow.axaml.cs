/*
 * Loads the main window's markup and then fills its resource dictionary in code with a converter,
 * icon geometries and item templates. InstallResources runs only after the XAML load.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Munin.App.Converters;

namespace Munin.App.Views;

public partial class MainWindow : Window
{
    /// <summary>
    /// Runs the XAML load first, so entries set by InstallResources are added to, or replace
    /// same-key entries in, the loaded dictionary.
    /// </summary>
    private static void InitializeComponent(MainWindow window)
    {
        AvaloniaXamlLoader.Load(window);
        InstallResources(window);
    }

    private static void InstallResources(MainWindow window)
    {
        var resources = window.Resources;

        resources["BytesToBitmap"] = new BytesToBitmapConverter();

        // Each string is SVG-style path data parsed once into a shared geometry.
        resources["ChevronUpIcon"] = StreamGeometry.Parse("M8,4.3 L14,10.3 L12.6,11.7 L8,7.1 L3.4,11.7 L2,10.3 Z");
        resources["ChevronDownIcon"] = StreamGeometry.Parse("M8,11.7 L2,5.7 L3.4,4.3 L8,8.9 L12.6,4.3 L14,5.7 Z");
        resources["RefreshIcon"] = StreamGeometry.Parse("M8,1 A7,7 0 1 0 15,8 L13,8 A5,5 0 1 1 8,3 L8,6 L12.5,3 L8,0 Z");
        resources["DeleteIcon"] = StreamGeometry.Parse("M6.4,1.8 L9.6,1.8 L9.6,2.8 L13.6,2.8 L13.6,4.4 L2.4,4.4 L2.4,2.8 L6.4,2.8 Z M3.4,5.6 L12.6,5.6 L12,14.2 L4,14.2 Z");
        resources["FolderIcon"] = StreamGeometry.Parse("M1.5,3 L6,3 L7.5,4.8 L14.5,4.8 L14.5,13 L1.5,13 Z");
        resources["RotateIcon"] = StreamGeometry.Parse("M2,11 A6,6 0 0 1 14,11 L16,11 L13,15 L10,11 L12,11 A4,4 0 0 0 4,11 Z");
        resources["SaveIcon"] = StreamGeometry.Parse("M2,2 L11.5,2 L14,4.5 L14,14 L2,14 Z M4.5,2 L4.5,6 L10.5,6 L10.5,2 Z M4.5,9 L11.5,9 L11.5,13 L4.5,13 Z");
        // Uses the same path string as RefreshIcon.
        resources["ResetIcon"] = StreamGeometry.Parse("M8,1 A7,7 0 1 0 15,8 L13,8 A5,5 0 1 1 8,3 L8,6 L12.5,3 L8,0 Z");

        // Ignores the item and name scope arguments. It builds a new TextBlock for each item, and
        // the "Name" binding resolves against that item's data context.
        resources["NameTemplate"] = new FuncDataTemplate<object>((_, _) =>
        {
            var text = new TextBlock();
            text.Bind(TextBlock.TextProperty, new Binding("Name"));
            return text;
        });

        resources["GatedLabelTemplate"] = new FuncDataTemplate<object>((_, _) =>
        {
            var text = new TextBlock();
            text.Bind(TextBlock.TextProperty, new Binding("Label"));
            // The IsAvailable value is turned into an opacity by the converter.
            text.Bind(Visual.OpacityProperty, new Binding("IsAvailable")
            {
                Converter = BoolToOpacityConverter.GatedOpacity
            });
            return text;
        });

        // The factory returns a new WrapPanel on each call, so no two item hosts share one panel.
        resources["WrapItemsPanel"] = new FuncTemplate<Panel?>(() => new WrapPanel());

        // The lambda captures this window, so each card is built by its instance method.
        resources["PageCardTemplate"] = new FuncDataTemplate<object>((_, _) => window.BuildPageCard());
        resources["CloudProviderTemplate"] = new FuncDataTemplate<object>((_, _) => BuildCloudProviderRow());
    }
}
