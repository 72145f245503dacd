/*
 * Defines the protocol choices and a value converter that shows an element only when the bound
 * value matches the converter parameter. It also defines HUIKey, which packs a zone and a key
 * number into one code byte.
 */
using System;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DradeTia
{
    public enum MidiProtocol
    {
        Midi,
        Mackie,
        HUI
    }

    public sealed class MidiProtocolConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility v = Visibility.Collapsed;

            try
            {
                // Example: a value of 2 with the parameter "2" gives Visible. A null parameter, a
                // mismatch, or any exception (such as a value that cannot be unboxed to int) gives
                // Collapsed.
                if (parameter != null && (int)value == System.Convert.ToInt32(parameter))
                {
                    v = Visibility.Visible;
                }
            }
            catch
            {
                //swallow
            }

            return v;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("VisibilityConverter.ConvertBack is not supported.");
        }
    }

    public class HUIKey
    {
        public string DisplayName { get; set; }
        public byte Code
        {
            get
            {
                // Zone fills the bits above bit 2 and No is ORed into the low bits: Zone 2, No 5
                // gives 16 | 5 = 21. A No above 7 spills into the zone bits.
                return (byte)((this.Zone << 3) | this.No);
            }
            // Assignments are discarded, so Code always reflects Zone and No.
            set { }
        }
        public byte Zone { get; set; }
        public byte No { get; set; }
    }
}
