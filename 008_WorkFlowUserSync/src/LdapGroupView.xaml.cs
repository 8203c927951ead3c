/*
 * Edits which user level one LDAP path maps to. The control holds a shared GroupMapping and its
 * own path. The combo box lists the keys of UserLevel.AllUserLvl, and each selection change writes
 * straight into the mapping's LdapPaths entry for that path through the userlvl property. Clicking
 * the remove image deletes that entry and takes the control out of its parent panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.DirectoryServices;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using LDAP;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;

namespace WorkFlowUserSync
{
    /// <summary>
    /// Interaktionslogik für LdapGroupView.xaml
    /// </summary>
    public partial class LdapGroupView : UserControl
    {
        GroupMapping myMapping;
        string myPath;
        public LdapGroupView()
        {
            InitializeComponent();
        }

        public LdapGroupView(string Path, GroupMapping mapping, string lvl)
        {
            myPath = Path;
            myMapping = mapping;

            InitializeComponent();
            lblPath.Content = Path;

            foreach (var kvp in UserLevel.AllUserLvl)
            {
                cbxUserLvl.Items.Add(kvp.Key);
            }

            // The handler is attached only after the initial selection, so showing the given level
            // does not write back into the mapping.
            cbxUserLvl.SelectedItem = lvl;

            cbxUserLvl.SelectionChanged += cbxUserLvl_SelectionChanged;

        }

        public void updateUserLVL()
        {
            // Detached while the choices are rebuilt, so clearing them writes nothing into the
            // mapping.
            cbxUserLvl.SelectionChanged -= cbxUserLvl_SelectionChanged;
            cbxUserLvl.Items.Clear();
            foreach (var kvp in UserLevel.AllUserLvl)
            {
                cbxUserLvl.Items.Add(kvp.Key);
            }

            // A stored level that no longer appears among the choices is reset to "user", and the
            // setter writes that reset into the mapping.
            if (!cbxUserLvl.Items.Contains(userlvl))
                userlvl = "user";

            cbxUserLvl.SelectedItem = userlvl;
            cbxUserLvl.SelectionChanged += cbxUserLvl_SelectionChanged;
        }

        #region Events

        private void cbxUserLvl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            userlvl = (string)cbxUserLvl.SelectedItem;
        }

        #endregion

        #region Getter/Setter

        /// <summary>
        /// There is no backing field: reads and writes go to the mapping entry keyed by this
        /// control's path, so anyone else holding the same mapping sees changes at once.
        /// </summary>
        public string userlvl
        {
            get { return myMapping.LdapPaths[myPath]; }
            set { myMapping.LdapPaths[myPath] = value; }
        }
        #endregion

        #region UI Events

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering swaps the icon for the remove image, and leaving swaps them back.
            imgRemove.Visibility = Visibility.Visible; imgIcon.Visibility = Visibility.Hidden;
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            imgIcon.Visibility = Visibility.Visible; imgRemove.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The mapping entry is removed before the control itself. This requires the parent to be a
        /// StackPanel, since the cast fails for any other parent.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            myMapping.LdapPaths.Remove(myPath);
            ((StackPanel)this.Parent).Children.Remove(this);
        }

        #endregion
    }
}
