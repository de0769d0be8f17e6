/*
 * Builds in code the visual row for one CloudProviderItem, whose properties fill its dot and name.
 * The button reaches past the item to the enclosing list's view model for its command and hands
 * that command the item itself.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Layout;
using Munin.App.ViewModels;

namespace Munin.App.Views;

public partial class MainWindow : Window
{
    // One row of the cloud provider list: a status dot, the provider name and a connect button
    // bound to the command of the list's view model.
    private static Control BuildCloudProviderRow()
    {
        // Columns: dot, an 8-pixel gap, the name filling the remaining width, then the button.
        var row = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,8,*,Auto"),
            Margin = new Thickness(0, 3, 0, 3),
        };

        var dot = new Ellipse { VerticalAlignment = VerticalAlignment.Center };
        Grid.SetColumn(dot, 0);
        dot.Classes.Add("dot");
        // Toggles the "connected" style class as Connected changes, so the dot restyles without
        // rebuilding the row.
        dot.BindClass("connected", new Binding(nameof(CloudProviderItem.Connected)), null!);
        row.Children.Add(dot);

        var name = new TextBlock();
        Grid.SetColumn(name, 2);
        name.Classes.Add("field");
        // Bound to the BrandFg resource rather than read once, so the colour follows resource
        // changes.
        name.Bind(TextBlock.ForegroundProperty, name.GetResourceObservable("BrandFg"));
        name.Bind(TextBlock.TextProperty, new Binding(nameof(CloudProviderItem.Display)));
        row.Children.Add(name);

        var connect = new Button
        {
            FontSize = 12,
            Content = "Connect",
        };
        Grid.SetColumn(connect, 3);
        connect.Classes.Add("icon");
        // The row's DataContext is the item, so the binding climbs to the ItemsControl to find
        // ConnectCommand.
        connect.Bind(Button.CommandProperty, new Binding("DataContext.ConnectCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(ItemsControl),
            },
        });
        // A path-less binding passes the row's own CloudProviderItem as the parameter.
        connect.Bind(Button.CommandParameterProperty, new Binding());
        row.Children.Add(connect);

        return row;
    }
}
