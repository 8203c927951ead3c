/*
 * A header control with no behaviour of its own; its constructor only loads the layout from the
 * matching XAML.
 */
using System.DirectoryServices;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using LDAP;

namespace WorkFlowUserSync
{
    /// <summary>
    /// Interaktionslogik für FinalUserHeader.xaml
    /// </summary>
    public partial class FinalUserHeader : UserControl
    {
        public FinalUserHeader()
        {
            InitializeComponent();
        }
    }
}
