/*
 * Code-behind for a user control that only loads the layout declared in its XAML.
 */
using System.Windows.Controls;

namespace dorreDor.Forms
{
    public partial class PanelPlugin : UserControl
    {
        #region Fields
        #endregion

        #region Constructor
        public PanelPlugin()
        {
            InitializeComponent();
        }
        #endregion
    }
}
