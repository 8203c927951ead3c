/*
 * Builds a read-only summary of one group: the group name on top and, beneath it, one row per user
 * with a user icon and the full name. The user's level picks the colour, weight and letter prefix
 * of the name, so admins, superusers, direct, branch and disabled users stand out from the rest.
 * All content is set once in the constructor, and nothing here updates it later.
 */
using System.Collections.Generic;
using System.Timers;
using System.DirectoryServices;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using LDAP;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;

namespace WorkFlowUserSync
{
    /// <summary>
    /// Interaktionslogik für FinalGroupView.xaml
    /// </summary>
    public partial class FinalGroupView : UserControl
    {
        public FinalGroupView(string groupName, List<UserSession> users)
        {
            InitializeComponent();
            txtGrp.Text = groupName;

            // Rows are added in list order, so the panel shows the caller's ordering. An empty
            // list leaves only the group name.
            foreach (UserSession us in users)
            {
                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal; 
                sp.Children.Add(MainWindow.GetIcon(MainWindow.ico.user));
                TextBlock tb = new TextBlock() { Text = us.UserFullName };
                
                // Levels are matched by exact, case-sensitive string equality. A null level,
                // "user" or any other value matches no branch and keeps the default style with no
                // prefix. For example, "Admin" stays plain text, while "admin" becomes blue bold
                // "(A)Name".
                if (us.UserLvl == "admin")
                {
                    tb.Foreground = new SolidColorBrush(Colors.Blue);
                    tb.FontWeight = FontWeights.Bold;
                    tb.Text = "(A)" + tb.Text;
                }
                else if (us.UserLvl == "superuser")
                {
                    tb.Foreground = new SolidColorBrush(Colors.Crimson);
                    tb.FontWeight = FontWeights.SemiBold;
                    tb.Text = "(S)" + tb.Text;
                }
                else if (us.UserLvl == "directuser")
                {
                    tb.Foreground = new SolidColorBrush(Colors.DarkGreen);
                    tb.FontWeight = FontWeights.SemiBold;
                    tb.Text = "(D)" + tb.Text;
                }
                else if (us.UserLvl == "branchuser")
                {
                    tb.Foreground = new SolidColorBrush(Colors.Beige);
                    tb.FontWeight = FontWeights.SemiBold;
                    tb.Text = "(B)" + tb.Text;
                }
                else if (us.UserLvl == "disabled")
                {
                    // Disabled users are the only level set in italics, on top of the grey colour
                    // and the "(X)" prefix.
                    tb.Foreground = new SolidColorBrush(Colors.LightGray);
                    tb.FontWeight = FontWeights.SemiBold;
                    tb.FontStyle = FontStyles.Italic;
                    tb.Text = "(X)" + tb.Text;
                }

                sp.Children.Add(tb);
                stpUsers.Children.Add(sp);
            }
        }

        /// <summary>
        /// The parameterless form leaves the group name and the user panel as the XAML defines
        /// them.
        /// </summary>
        public FinalGroupView()
        {
            InitializeComponent();
        }
    }
}
