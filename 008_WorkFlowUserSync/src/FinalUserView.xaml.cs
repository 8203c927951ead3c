/*
 * Shows one user: the full name styled by user level, followed by one row per group with a group
 * icon. The same control can instead list users to pick from. SetUserList empties the group panel
 * and refills it with name entries whose Tag carries each user's Guid, so the caller reads the
 * chosen entry's Tag rather than its text. Calling SetUserList after the UserSession constructor
 * therefore replaces the group rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.DirectoryServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using LDAP;
using GroupMapping = LDAP.GroupMapping;

namespace WorkFlowUserSync
{
    /// <summary>
    /// Interaktionslogik für FinalUserView.xaml
    /// </summary>
    public partial class FinalUserView : UserControl
    {
        #region Properties

        /// <summary>
        /// Only the UserSession constructor sets this; the parameterless form leaves it null.
        /// </summary>
        UserSession myUser;

        #endregion

        #region Constructors

        public FinalUserView()
        {
            InitializeComponent();
        }

        public FinalUserView(UserSession us)
        {
            InitializeComponent();
            txtUsr.Text = us.UserFullName;

            // The styling matches the group view, plus a catch-all: any level that is neither one
            // of the five named levels nor "user" gets a lime "(C)" prefix. A null level also
            // lands in the catch-all, because null != "user" is true.
            if (us.UserLvl == "admin")
            {
                txtUsr.Foreground = new SolidColorBrush(Colors.Blue);
                txtUsr.FontWeight = FontWeights.Bold;
                txtUsr.Text = "(A)" + txtUsr.Text;
            }
            else if (us.UserLvl == "superuser")
            {
                txtUsr.Foreground = new SolidColorBrush(Colors.Crimson);
                txtUsr.FontWeight = FontWeights.SemiBold;
                txtUsr.Text = "(S)" + txtUsr.Text;
            }
            else if (us.UserLvl == "directuser")
            {
                txtUsr.Foreground = new SolidColorBrush(Colors.DarkGreen);
                txtUsr.FontWeight = FontWeights.SemiBold;
                txtUsr.Text = "(D)" + txtUsr.Text;
            }
            else if (us.UserLvl == "branchuser")
            {
                txtUsr.Foreground = new SolidColorBrush(Colors.Beige);
                txtUsr.FontWeight = FontWeights.SemiBold;
                txtUsr.Text = "(B)" + txtUsr.Text;
            }
            else if (us.UserLvl == "disabled")
            {
                txtUsr.Foreground = new SolidColorBrush(Colors.LightGray);
                txtUsr.FontWeight = FontWeights.SemiBold;
                txtUsr.FontStyle = FontStyles.Italic;
                txtUsr.Text = "(X)" + txtUsr.Text;
            }
            else if (us.UserLvl != "user")
            {
                txtUsr.Foreground = new SolidColorBrush(Colors.Lime);
                txtUsr.FontWeight = FontWeights.SemiBold;
                txtUsr.Text = "(C)" + txtUsr.Text;
            }


            myUser = us;

            // Groups are taken from GroupsH in its own order. Each one becomes a horizontal row of
            // icon and name in stpGroups.
            foreach (string group in us.GroupsH)
            {
                StackPanel row = new StackPanel();
                row.Orientation = Orientation.Horizontal;
                row.Children.Add(MainWindow.GetIcon(MainWindow.ico.group));
                row.Children.Add(new TextBlock() { Text = group });

                stpGroups.Children.Add(row);
            }
        }

        /// <summary>
        /// Lists the users to choose from, after two placeholder entries told apart by their Guids:
        /// the fixed one labelled "Unverändert" and Guid.Empty labelled "Keiner".
        /// </summary>
        public void SetUserList(List<UserSession> users)
        {

            UserSession unchangedUser = new UserSession();
            unchangedUser.userGuid = new Guid("00000000-1337-0000-0000-000000000000");
            unchangedUser.UserFullName = " -- Unverändert -- ";

            UserSession noUser = new UserSession();
            noUser.userGuid = Guid.Empty;
            noUser.UserFullName = " -- Keiner -- ";

            // Clearing first means repeated calls never stack up lists. The two placeholders
            // always come first, then the users in the given order, so three users produce five
            // entries.
            stpGroups.Children.Clear();
            foreach (UserSession us in new[] { unchangedUser, noUser }.Concat(users))
            {
                // The Guid is stored in Tag rather than in the text, so entries with equal names
                // stay distinct.
                stpGroups.Children.Add(new TextBlock() { Text = us.UserFullName, Tag = us.userGuid });
            }
        }

        #endregion

      
    }

   
}
