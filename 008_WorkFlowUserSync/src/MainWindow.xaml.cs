using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using LDAP;

namespace WorkFlowUserSync
{
    /// <summary>
    /// Maps directory paths to workflow groups with a level, previews the users the mapping gives,
    /// and saves the template and users file that update reads and writes, or injects the users
    /// into the running server.
    /// </summary>
    public partial class MainWindow : Window
    {
        public enum ico { user, group }

        static MainWindow current;
        List<UserSession> finalUsers = new List<UserSession>();

        public MainWindow()
        {
            InitializeComponent();
            current = this;
        }

        public static UIElement GetIcon(ico icon)
        {
            return new Image() { Source = new BitmapImage(new Uri("pack://application:,,,/Images/" + icon + ".png")), Width = 16, Height = 16 };
        }

        /// <summary>
        /// Offers the levels FilterWindows changed in every path row.
        /// </summary>
        public static void UpdateUserLVL()
        {
            foreach (LdapGroupView view in current.stpPaths.Children)
            {
                view.updateUserLVL();
            }
        }

        GroupMapping SelectedMapping => (lbGroups.SelectedItem as ListBoxItem)?.Tag as GroupMapping;

        void ShowGroups()
        {
            lbGroups.Items.Clear();
            foreach (GroupMapping mapping in GroupMapping.Mappings)
            {
                lbGroups.Items.Add(new ListBoxItem() { Content = mapping.GroupName, Tag = mapping });
            }
            stpPaths.Children.Clear();
        }

        private void lbGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            stpPaths.Children.Clear();
            if (SelectedMapping == null) return;
            foreach (KeyValuePair<string, string> path in SelectedMapping.LdapPaths)
            {
                stpPaths.Children.Add(new LdapGroupView(path.Key, SelectedMapping, path.Value));
            }
        }

        private void btnAddGroup_Click(object sender, RoutedEventArgs e)
        {
            if (txtGroup.Text.Trim() == "") return;
            GroupMapping.Mappings.Add(new GroupMapping() { GroupName = txtGroup.Text.Trim() });
            ShowGroups();
            lbGroups.SelectedIndex = lbGroups.Items.Count - 1;
        }

        private void btnAddPath_Click(object sender, RoutedEventArgs e)
        {
            GroupMapping mapping = SelectedMapping;
            if (mapping == null || mapping.LdapPaths.ContainsKey(txtPath.Text)) return;
            mapping.LdapPaths.Add(txtPath.Text, "user");
            stpPaths.Children.Add(new LdapGroupView(txtPath.Text, mapping, "user"));
        }

        private void btnUserLevels_Click(object sender, RoutedEventArgs e)
        {
            new FilterWindows().ShowDialog();
        }

        private void btnLoadTemplate_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog() { Filter = "Vorlage (*.xml)|*.xml" };
            if (dlg.ShowDialog() != true) return;
            try
            {
                GroupMapping.Mappings = (List<GroupMapping>)XS.DeSerialize(typeof(List<GroupMapping>), File.ReadAllText(dlg.FileName));
                ShowGroups();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Fehler beim Einlesen der Vorlage: " + ex.Message);
            }
        }

        private void btnSaveTemplate_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog() { Filter = "Vorlage (*.xml)|*.xml", FileName = "template.xml" };
            if (dlg.ShowDialog() == true)
            {
                File.WriteAllText(dlg.FileName, XS.Serialize(typeof(List<GroupMapping>), GroupMapping.Mappings));
            }
        }

        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                finalUsers = LdapReader.GenerateFinalUsers(GroupMapping.Mappings, chkDisabled.IsChecked == true);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Fehler beim Lesen von " + LdapReader.ErrUser + ": " + ex.Message);
                return;
            }
            stpFinalGroups.Children.Clear();
            foreach (GroupMapping mapping in GroupMapping.Mappings)
            {
                stpFinalGroups.Children.Add(new FinalGroupView(mapping.GroupName, finalUsers.FindAll(u => u.GroupsH.Contains(mapping.GroupName))));
            }
            stpFinalUsers.Children.Clear();
            stpFinalUsers.Children.Add(new FinalUserHeader());
            foreach (UserSession user in finalUsers)
            {
                stpFinalUsers.Children.Add(new FinalUserView(user));
            }
        }

        private void btnSaveUsers_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog() { Filter = "Benutzer (*.usr)|*.usr", FileName = "users.usr" };
            if (dlg.ShowDialog() == true)
            {
                File.WriteAllText(dlg.FileName, XS.Serialize(typeof(List<GalveRixLib.UserSession>), GalveRixLib.Helper.ConvertUserSessionList(finalUsers)));
            }
        }

        private void btnInject_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LdapReader.InjectToWorkFlow(finalUsers);
                MessageBox.Show(finalUsers.Count + " Benutzer übernommen.");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Fehler bei der Übernahme: " + ex.Message);
            }
        }
    }
}
