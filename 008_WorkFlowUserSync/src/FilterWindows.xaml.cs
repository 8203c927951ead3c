using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using LDAP;

namespace WorkFlowUserSync
{
    /// <summary>
    /// Interaction logic for FilterWindows.xaml
    /// </summary>
    public partial class FilterWindows : Window
    {
        /// <summary>
        /// Editable copy of UserLevel.levels bound to lbUserLevels; the static list is only
        /// overwritten from it on save or apply, so edits can be dropped by closing the window.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<UserLevel> levels { get; set; }
        /// <summary>
        /// Level currently shown in the editor; stays set after the list selection clears, since
        /// the selection handler only assigns non-null items.
        /// </summary>
        private UserLevel currentLevel = null;
        /// <summary>
        /// Filter currently shown in the filter group box; like currentLevel, it is only replaced by a
        /// non-null selection.
        /// </summary>
        private TaskFilter currentFilter = null;
        public FilterWindows()
        {
            InitializeComponent();

            levels = new System.Collections.ObjectModel.ObservableCollection<UserLevel>();

            foreach (UserLevel level in UserLevel.levels)
            {
                levels.Add(level);
            }
            lbUserLevels.ItemsSource = levels;
            // resetUi runs before any level is selected, so currentLevel is null and its levels.Remove(null)
            // call is a no-op; it disables the level editors until a selection is made.
            resetUi();
            resetFilter();
        }

        private void tbPropname_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (currentFilter != null)
            {
                currentFilter.PropertyName = tbPropname.Text;
                // Resetting ItemsSource forces the list to re-read the item text, which a plain
                // property change on the filter does not trigger; reselecting currentFilter keeps the editor
                // on the same filter.
                lbFilters.ItemsSource = null;
                lbFilters.ItemsSource = currentLevel.OFilters;
                lbFilters.SelectedItem = currentFilter;
            }
        }


        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            levels.Add(new UserLevel());
        }

        /// <summary>
        /// Removes the current level through resetUi, which calls levels.Remove(currentLevel) and clears the
        /// editors.
        /// </summary>
        private void btnRem_Click(object sender, RoutedEventArgs e)
        {
            resetUi();
        }

        private void btnAddfilter_Click(object sender, RoutedEventArgs e)
        {
            if (currentLevel != null)
            {
                currentLevel.OFilters.Add(new TaskFilter());
            }
        }

        /// <summary>
        /// Removes the current filter through resetFilter, which deletes currentFilter from currentLevel.OFilters.
        /// </summary>
        private void btnRemfilter_Click(object sender, RoutedEventArgs e)
        {
            resetFilter();
        }

        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Filter = "XML Template (*.xml)|*.xml|Alle (*.*)|*.*";
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            if (dialog.FileName != "" && result == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // UserLevel.load fills the static list; the local copy is refilled only if
                    // loading does not throw, so a bad file leaves the editor contents untouched.
                    UserLevel.load(dialog.FileName);
                    levels.Clear();
                    foreach (UserLevel level in UserLevel.levels)
                    {
                        levels.Add(level);
                    }
                }
                catch
                {
                    MessageBox.Show("Fehler beim Einlesen der Vorlage");
                }

            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            dialog.DefaultExt = ".xml";
            dialog.FileName = "userlevels.xml";
            dialog.Filter = "WorkFlow UserLevels (*.xml)|*.xml|Alle (*.*)|*.*";
            dialog.OverwritePrompt = true;
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            if (dialog.FileName != "" && result == System.Windows.Forms.DialogResult.OK)
            {
                // The static list is replaced by the edited copy before writing, so the saved file
                // and the in-memory levels stay the same even when save then fails.
                UserLevel.levels.Clear();
                foreach (UserLevel level in levels)
                {
                    UserLevel.levels.Add(level);
                }
               
                try
                {
                   
                    UserLevel.save(dialog.FileName);
                }
                catch
                {
                    MessageBox.Show("Fehler beim Speichern - Berechtigung prüfen.");
                }
               
            }
        }

        private void tbName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (currentLevel != null)
            {
                currentLevel.name = tbName.Text;
                // Same rebind as for filters: the level list shows the name only after ItemsSource
                // is reset, and reselecting currentLevel keeps it as the edited level.
                lbUserLevels.ItemsSource = null;
                lbUserLevels.ItemsSource = levels;
                lbUserLevels.SelectedItem = currentLevel;
            }
        }

        private void tbValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (currentFilter != null)
            {
                currentFilter.Value = tbValue.Text;
                lbFilters.ItemsSource = null;
                lbFilters.ItemsSource = currentLevel.OFilters;
                lbFilters.SelectedItem = currentFilter;
            }
        }

        private void lbUserLevels_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbUserLevels.SelectedItem != null)
            { currentLevel = (UserLevel)lbUserLevels.SelectedItem;}
            loadUi();
            // A filter of the level shown before is no longer the one the editors change.
            if (currentFilter != null && !currentLevel.OFilters.Contains(currentFilter)) { currentFilter = null; resetFilter(); }
        }

        private void cbxFtype_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (currentFilter != null)
            {
                if (cbxFtype.SelectedItem != null)
                {
                    // Comparing first avoids a rebind when loadFilter sets SelectedItem to the
                    // value the filter already has.
                    if ((TaskFilter.PropertyTypes)cbxFtype.SelectedItem != currentFilter.PropertyType)
                    {
                        currentFilter.PropertyType = (TaskFilter.PropertyTypes)cbxFtype.SelectedItem;
                        lbFilters.ItemsSource = null;
                        lbFilters.ItemsSource = currentLevel.OFilters;
                        lbFilters.SelectedItem = currentFilter;
                    }
                }
            }
        }

        private void cbxSysLVL_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbxSysLVL.SelectedItem != null)
            {
                // currentLevel is not checked here; loadUi, which fills this box, only runs after a level
                // was selected.
                currentLevel.syslvl = (UserLevel.SysLevel)cbxSysLVL.SelectedItem;
            }
        }

        private void lbFilters_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbFilters.SelectedItem != null)
            {
                if ((TaskFilter)lbFilters.SelectedItem != currentFilter)
                {
                    currentFilter = (TaskFilter)lbFilters.SelectedItem;
                }
            }
            loadFilter();
        }

        private void loadUi()
        {
            tbName.IsEnabled = true;
            lbFilters.IsEnabled = true;
            cbxSysLVL.IsEnabled = true;

            tbName.Text = currentLevel.name;
            lbFilters.ItemsSource = currentLevel.OFilters;

            // Items are rebuilt on every load because resetUi clears them; the fixed order is
            // superuser, superuserReadOnly, admin.
            cbxSysLVL.Items.Clear();
            cbxSysLVL.Items.Add(UserLevel.SysLevel.superuser);
            cbxSysLVL.Items.Add(UserLevel.SysLevel.superuserReadOnly);
            cbxSysLVL.Items.Add(UserLevel.SysLevel.admin);

            // Setting SelectedItem raises cbxSysLVL_SelectionChanged, which writes the same value
            // back to currentLevel.
            cbxSysLVL.SelectedItem = currentLevel.syslvl;
        }

        private void resetUi()
        {
            resetFilter();
            tbName.Text = "";
            lbFilters.ItemsSource = null;
            cbxSysLVL.Items.Clear();
            // Deleting the level happens here, so every call to resetUi also removes the current
            // currentLevel from levels.
            levels.Remove(currentLevel);

            tbName.IsEnabled = false;
            lbFilters.IsEnabled = false;
            cbxSysLVL.IsEnabled = false;
        }

        private void loadFilter()
        {
            tbPropname.IsEnabled = true;
            tbValue.IsEnabled = true;
            cbxFtype.IsEnabled = true;
            cbxOperator.IsEnabled = true;

            tbPropname.Text = currentFilter.PropertyName;
            tbValue.Text = currentFilter.Value;
            cbxFtype.Items.Clear();
            cbxFtype.Items.Add(TaskFilter.PropertyTypes.Task);
            cbxFtype.Items.Add(TaskFilter.PropertyTypes.User);
            // Only Task and User are offered; Contains is the only operator offered below.
            cbxFtype.SelectedItem = currentFilter.PropertyType;

            cbxOperator.Items.Clear();
            cbxOperator.Items.Add(TaskFilter.Operators.Contains);
            cbxOperator.SelectedItem = currentFilter.Operator;
        }

        private void resetFilter()
        {
            tbPropname.Text = "";
            tbValue.Text = "";
            cbxFtype.Items.Clear();
            cbxOperator.Items.Clear();
            // Deleting the filter happens here, so every call to resetFilter also removes currentFilter from
            // the current level.
            if (currentLevel != null && currentLevel.OFilters.Contains(currentFilter))
            {
                currentLevel.OFilters.Remove(currentFilter);
            }
            
            tbPropname.IsEnabled = false;
            tbValue.IsEnabled = false;
            cbxFtype.IsEnabled = false;
            cbxOperator.IsEnabled = false;
        }

        private void cbxOperator_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (currentFilter != null)
            {
                if (cbxOperator.SelectedItem != null)
                {
                    if ((TaskFilter.Operators)cbxOperator.SelectedItem != currentFilter.Operator)
                    {
                        currentFilter.Operator = (TaskFilter.Operators)cbxOperator.SelectedItem;
                        lbFilters.ItemsSource = null;
                        lbFilters.ItemsSource = currentLevel.OFilters;
                        lbFilters.SelectedItem = currentFilter;
                    }
                }
            }
        }

        private void btnApp_Click(object sender, RoutedEventArgs e)
        {
            // Same copy step as on save: the static list takes over the edited levels before the
            // main window refreshes from it.
            UserLevel.levels.Clear();
            foreach (UserLevel level in levels)
            {
                UserLevel.levels.Add(level);
            }
            // The main window reads UserLevel.levels, so this call must follow the copy above.
            MainWindow.UpdateUserLVL();
            this.Close();
        }
    }
}
