/*
 * A help marker control that shows a hidden popup grid while the mouse is over its ellipse and
 * hides it again when the mouse leaves. Text, HelpPosition and Back are dependency properties, so
 * markup can set or bind them. HelpPosition is read each time the popup opens, so a change to it
 * takes effect on the next hover.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DradeTia.Resources;

namespace DradeTia
{
    public partial class QuickHelp : UserControl
    {
        /// <summary>
        /// Defaults: Text is "Txt", HelpPosition is BottomRight and Back is white.
        /// </summary>
        public static readonly DependencyProperty TextProperty = 
            DependencyProperty.Register("Text", typeof (string), 
                typeof(QuickHelp), new PropertyMetadata("Txt"));

        public static readonly DependencyProperty HelpPositionProperty = 
            DependencyProperty.Register("HelpPosition", typeof (HelpPosition), 
                typeof(QuickHelp), new PropertyMetadata(HelpPosition.BottomRight));

        public static readonly DependencyProperty BackProperty =
            DependencyProperty.Register("Back", typeof(Color),
                typeof(QuickHelp), new PropertyMetadata(Colors.White));

        public QuickHelp()
        {
            InitializeComponent();
            // Hidden, unlike Collapsed, keeps the popup's layout space reserved while it is not
            // shown.
            GridPopup.Visibility = Visibility.Hidden;
        }

        public String Text
        {
            get { return (String) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public HelpPosition HelpPosition
        {
            get { return (HelpPosition) GetValue(HelpPositionProperty); }
            set { SetValue(HelpPositionProperty, value); }
        }

        public Color Back
        {
            get { return (Color) GetValue(BackProperty); }
            set { SetValue(BackProperty, value); }
        }

        private void Ellipse_MouseEnter(object sender, MouseEventArgs e)
        {
            GridPopup.Visibility = Visibility.Visible;
            // The position is recomputed on every hover, after the popup is shown.
            RefreshOrientation();
        }

        private void Ellipse_MouseLeave(object sender, MouseEventArgs e)
        {
            GridPopup.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Aligns the popup to the corner opposite the requested position, with a 7-unit gap there,
        /// while -312 margins on the two far sides let it extend beyond the control. For
        /// BottomRight, the popup is aligned top-left with margin (7, 7, -312, -312), so it starts
        /// 7 units right of and below that corner and reaches 312 units past the right and bottom
        /// edges. Any unmatched value falls to the BottomRight layout.
        /// </summary>
        private void RefreshOrientation()
        {
            switch(HelpPosition)
            {
                case HelpPosition.TopLeft:
                    GridPopup.VerticalAlignment = VerticalAlignment.Bottom;
                    GridPopup.HorizontalAlignment = HorizontalAlignment.Right;

                    GridPopup.Margin = new Thickness(-312, -312, 7, 7);
                    break;
                case HelpPosition.TopRight:
                    GridPopup.VerticalAlignment = VerticalAlignment.Bottom;
                    GridPopup.HorizontalAlignment = HorizontalAlignment.Left;

                    GridPopup.Margin = new Thickness(7, -312, -312, 7);
                    break;
                case HelpPosition.BottomLeft:
                    GridPopup.VerticalAlignment = VerticalAlignment.Top;
                    GridPopup.HorizontalAlignment = HorizontalAlignment.Right;

                    GridPopup.Margin = new Thickness(-312, 7, 7, -312);
                    break;
                case HelpPosition.BottomRight:
                default:
                    GridPopup.VerticalAlignment = VerticalAlignment.Top;
                    GridPopup.HorizontalAlignment = HorizontalAlignment.Left;

                    GridPopup.Margin = new Thickness(7, 7, -312, -312);
                    break;
            }
        
        }
    }
}
