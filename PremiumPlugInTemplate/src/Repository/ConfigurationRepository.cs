/*
 * Turns colour strings held in Resources.Configuration into WPF colours for borders, buttons,
 * highlighted labels and input fields, and menu items. Nothing is cached: every property read
 * parses its string again with ColorConverter.ConvertFromString, so a changed setting shows up on
 * the next read. Most properties return a Color value, while the two deselected menu properties
 * wrap theirs in a SolidColorBrush.
 */
using System.Windows.Media;

namespace PremiumPlugInTemplate.Repository
{
    /// <summary>
    /// Static and without fields, so the class holds no state and needs no setup before any
    /// property is read.
    /// </summary>
    static class ConfigurationRepository
    {
        // Borders
        public static System.Windows.Media.Color BorderColor { get { return (Color)ColorConverter.ConvertFromString(Resources.Configuration.ColorBorders); } }

        // Buttons
        public static System.Windows.Media.Color ColorButtonBackground { get { return (Color)ColorConverter.ConvertFromString(Resources.Configuration.ColorButtonBackground); } }

        // Label and input field
        public static System.Windows.Media.Color ColorHightlightBackground { get { return (Color)ColorConverter.ConvertFromString(Resources.Configuration.ColorHightlightBackground); } }
        public static System.Windows.Media.Color ColorHightlightForeground { get { return (Color)ColorConverter.ConvertFromString(Resources.Configuration.ColorHightlightForeground); } }

        // Menu
        public static System.Windows.Media.Color ColorMenuItemMouseOver { get { return (Color)ColorConverter.ConvertFromString(Resources.Configuration.ColorMenuItemMouseOver); } }
        public static System.Windows.Media.Color ColorMenuItemTextMouseOver { get { return (Color)ColorConverter.ConvertFromString(Resources.Configuration.ColorMenuItemTextMouseOver); } }
        /// <summary>
        /// Each read builds a new brush, so two reads give separate objects that are not equal by
        /// reference.
        /// </summary>
        public static SolidColorBrush ColorMenuItemDeselected { get { return new SolidColorBrush((Color)ColorConverter.ConvertFromString(Resources.Configuration.ColorMenuItemDeselected)); } }
        public static SolidColorBrush ColorMenuItemTextDeselected { get { return new SolidColorBrush((Color)ColorConverter.ConvertFromString(Resources.Configuration.ColorMenuItemTextDeselected)); } }
    }
}
