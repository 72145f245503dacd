using System.Windows;
using System.Windows.Media;

namespace DradeTia
{
    /// <summary>
    /// Shared unfrozen brushes: a change shows on every element using them, and only the thread
    /// that first touches this class may use them.
    /// </summary>
    public class Zeugs
    {
        /// <summary>
        /// Our ActiveUsbBrush
        /// </summary>
        public static SolidColorBrush BrushConnectedBlue = new SolidColorBrush(Color.FromArgb(255, 0x11, 0xC3, 0xE9));

        /// <summary>
        /// Alpha 31 of 255 is about 12% opacity, a faint tint rather than solid grey.
        /// </summary>
        public static SolidColorBrush BrushConnectedGrey = new SolidColorBrush(Color.FromArgb(31, 244, 244, 245));

        /// <summary>
        /// Brush, the Fader Knob gets, when it is clicked
        /// </summary>
        public static LinearGradientBrush BrushFaderKnobHilighted = new LinearGradientBrush();

        /// <summary>
        /// The Brush that is the Fader Knob consists of
        /// </summary>
        public static LinearGradientBrush BrushFaderKnobBrush = new LinearGradientBrush();

        /// <summary>
        /// The Brush that is a non lighted Knob consists of
        /// </summary>
        public static RadialGradientBrush BrushKnobNormal = new RadialGradientBrush();

        /// <summary>
        /// The Brush that is a lighted Knob consists of
        /// </summary>
        public static RadialGradientBrush BrushKnobLight = new RadialGradientBrush();
    }

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App() { }
    }
}
