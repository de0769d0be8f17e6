using Avalonia.Data.Converters;

namespace Munin.App.Converters;

public static class BoolToOpacityConverter
{
    /// <summary>An available item shows at full opacity, an unavailable one faded.</summary>
    public static readonly IValueConverter GatedOpacity =
        new FuncValueConverter<bool, double>(available => available ? 1.0 : 0.4);
}
