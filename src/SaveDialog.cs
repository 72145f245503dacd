/*
 * A page whose constructor only loads its markup-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DradeTia
{
    public partial class SaveDialog : Page
    {
        public SaveDialog()
        {
            InitializeComponent();
        }

   
    }
}
