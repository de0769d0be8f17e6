/*
 * Builds, in code, the card that shows one page: a rounded border holding a thumbnail, a footer
 * with the page number and info text, and four icon buttons. Bindings without an explicit source
 * resolve against whatever data context the card inherits, so each card shows the item it is
 * placed on. Button commands instead come from the data context of the element named "Root", and
 * each button passes the card's own item as the parameter.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;

namespace Munin.App.Views;

public partial class MainWindow : Window
{
    public MainWindow() => InitializeComponent(this);

    /// <summary>
    /// Each call creates a new control tree, so no controls are shared between cards.
    /// </summary>
    private Control BuildPageCard()
    {
        var card = new Border
        {
            Width = 188,
            Margin = new Thickness(6),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(10),
            Padding = new Thickness(8),
            BoxShadow = BoxShadows.Parse("0 1 4 0 #22000000"),
        };
        // Dynamic resources are re-resolved whenever the resource changes, so card colours follow
        // theme switches without rebuilding.
        card.Bind(Border.BackgroundProperty, new DynamicResourceExtension("BrandCard"));
        card.Bind(Border.BorderBrushProperty, new DynamicResourceExtension("BrandBorder"));

        var content = new StackPanel { Spacing = 6 };
        card.Child = content;

        var thumbnailFrame = new Border
        {
            CornerRadius = new CornerRadius(6),
            ClipToBounds = true,
        };
        thumbnailFrame.Bind(Border.BackgroundProperty, new DynamicResourceExtension("BrandControl"));
        var thumbnail = new Image { Height = 206 };
        thumbnail.Bind(Image.SourceProperty, new Binding("Thumbnail")
        {
            Converter = this.FindResource("BytesToBitmap") as IValueConverter,
        });
        thumbnailFrame.Child = thumbnail;
        content.Children.Add(thumbnailFrame);

        var footer = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            Margin = new Thickness(2, 0, 2, 0),
        };
        content.Children.Add(footer);

        var labels = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
            VerticalAlignment = VerticalAlignment.Center,
        };
        Grid.SetColumn(labels, 0);
        footer.Children.Add(labels);

        var pageLabel = new TextBlock
        {
            FontSize = 12,
            FontWeight = FontWeight.Medium,
        };
        pageLabel.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("BrandFg"));
        // For example, a PageNumber of 3 displays as "Page 3".
        pageLabel.Bind(TextBlock.TextProperty, new Binding("PageNumber") { StringFormat = "Page {0}" });
        labels.Children.Add(pageLabel);

        var metaLabel = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        metaLabel.Classes.Add("meta");
        metaLabel.Bind(TextBlock.TextProperty, new Binding("Info"));
        labels.Children.Add(metaLabel);

        var actions = new StackPanel { Orientation = Orientation.Horizontal };
        Grid.SetColumn(actions, 1);
        footer.Children.Add(actions);

        actions.Children.Add(CreatePageButton("Move earlier", "MovePageUpCommand", "ChevronUpIcon"));
        actions.Children.Add(CreatePageButton("Move later", "MovePageDownCommand", "ChevronDownIcon"));
        actions.Children.Add(CreatePageButton("Rotate 90°", "RotatePageCommand", "RotateIcon"));
        actions.Children.Add(CreatePageButton("Delete page", "DeletePageCommand", "DeleteIcon"));

        return card;
    }

    private Button CreatePageButton(string tip, string commandName, string iconKey)
    {
        var button = new Button();
        button.Classes.Add("icon");
        ToolTip.SetTip(button, tip);
        // The command lives on the window-level data context, found through the "Root" name in
        // this window's name scope, set explicitly because the button is created in code.
        button.Bind(Button.CommandProperty, new Binding("DataContext." + commandName)
        {
            ElementName = "Root",
            NameScope = new WeakReference<INameScope?>(NameScope.GetNameScope(this)),
        });
        // An empty binding yields the data context itself, so the command receives this card's
        // page item.
        button.Bind(Button.CommandParameterProperty, new Binding());

        var icon = new PathIcon();
        // If the resource is missing or isn't a Geometry, the button shows an empty icon.
        if (this.FindResource(iconKey) is Geometry geometry)
            icon.Data = geometry;
        button.Content = icon;

        return button;
    }
}
