using System;
using System.Collections.Generic;

namespace GalveRixLib.API
{
    /// <summary>
    /// Represents a configuration entry.
    /// </summary>
    public class CfgEntry
    {
        // Define the name of the configuration entry.
        public string Name;
        // Define the type of the configuration entry.
        public string Type;
        // Define the information about the configuration entry.
        public string Info;
        // Define the current value of the configuration entry.
        public string Value;
        // Define the available options for the configuration entry.
        public string Options;
        // Private field to store the default value of the configuration entry.
        private string DefaultValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="CfgEntry"/> class.
        /// </summary>
        /// <param name="n">The name of the configuration entry.</param>
        /// <param name="t">The type of the configuration entry.</param>
        /// <param name="i">The information about the configuration entry.</param>
        /// <param name="d">The current value of the configuration entry.</param>
        /// <param name="o">The available options for the configuration entry (optional).</param>
        public CfgEntry(string n, string t, string i, string d, string o = "")
        {
            Name = n;
            Type = t;
            Info = i;
            Value = d;
            // DefaultValue takes the same argument as Value, so it keeps the value given at
            // construction even after Value is reassigned.
            DefaultValue = d;
            // Options is the empty string when the argument is omitted, and every entry created in
            // Init passes "" explicitly.
            Options = o;
        }


        // Define a dictionary to store configuration entries, with the name as the key and the CfgEntry object as the value.
        public static Dictionary<string, CfgEntry> CfgEntrys = new Dictionary<string, CfgEntry>();
        // Define a method to initialize the CfgEntry.
        public static void Init()
        {
            // Add all the configuration entries and their default values to the dictionary, anew on a restart.
            CfgEntrys.Clear();
            // Dictionary.Add throws ArgumentException on a duplicate key, so each name may appear
            // only once here. Clearing first is what lets Init run again without throwing. Each
            // key repeats the entry's Name, and the two must stay identical because lookups go by
            // key. Every value is stored as text whatever its Type: "bool" entries hold "true" or
            // "false", and "int" entries hold decimal digits. Info holds a placeholder token
            // rather than readable text.
            CfgEntrys.Add("JobFolder", new CfgEntry("JobFolder", "string", "__PATH_TSKS__", "jobs\\", ""));
            CfgEntrys.Add("CfgFolder", new CfgEntry("CfgFolder", "string", "__PATH_CFG__", "cfg\\", ""));
            CfgEntrys.Add("NewFolder", new CfgEntry("NewFolder", "string", "__PATH_NEW__", "jobs\\new\\", ""));
            CfgEntrys.Add("DoneFolder", new CfgEntry("DoneFolder", "string", "__PATH_DONE__", "jobs\\done\\", ""));
            CfgEntrys.Add("FileFolder", new CfgEntry("FileFolder", "string", "__PATH_FILE__", "web\\html\\data\\Files\\", ""));
            CfgEntrys.Add("UserManagers", new CfgEntry("UserManagers", "string", "__PATH_USER__", "users\\", ""));
            // The SetupModeActive check at the end of Init reads Settings.settings.LdapRootPath,
            // not this entry. SetupModeActive therefore defaults to "true" only when that setting
            // equals "LOCAL", the same text as this default, and to "false" otherwise.
            // SetupModeActive is always added last.
            CfgEntrys.Add("LdapRootPath", new CfgEntry("LdapRootPath", "string", "__PATH_LDAP__", "LOCAL", ""));
            CfgEntrys.Add("SuperUserReadOnly", new CfgEntry("SuperUserReadOnly", "bool", "__SURO__", "false", ""));
            CfgEntrys.Add("SuperUserEditDeputy", new CfgEntry("SuperUserEditDeputy", "bool", "__SUPERUSER_EDIT_DEPUTY__", "false", ""));
            CfgEntrys.Add("DeleteByEveryone", new CfgEntry("DeleteByEveryone", "bool", "__DEL_BY_EVERYONE__", "false", ""));
            CfgEntrys.Add("FileNameCanBeChanged", new CfgEntry("FileNameCanBeChanged", "bool", "__CHANGE_FILE_NAME__", "false", ""));
            CfgEntrys.Add("EscalationActive", new CfgEntry("EscalationActive", "bool", "__ESCALATION__", "false", ""));
            CfgEntrys.Add("AutoOpenNextTask", new CfgEntry("AutoOpenNextTask", "bool", "__AUTO_OPEN_NEXT__", "false", ""));
            CfgEntrys.Add("WaitForTaskTimeOut", new CfgEntry("WaitForTaskTimeOut", "int", "__WAIT_FOR_TASK_TO__", "10", ""));
            CfgEntrys.Add("AutoCompleteSearchDelayPos", new CfgEntry("AutoCompleteSearchDelayPos", "int", "__AUTOCOMPLETE_DELAY_POS__", "250", ""));
            CfgEntrys.Add("AutoCompleteSearchDelayAttr", new CfgEntry("AutoCompleteSearchDelayAttr", "int", "__AUTOCOMPLETE_DELAY_ATTR__", "250", ""));
            CfgEntrys.Add("ListUpdateInterval", new CfgEntry("ListUpdateInterval", "int", "__LIST_UPDATE_INTERVAL__", "1", ""));
            CfgEntrys.Add("NativePDFViewer", new CfgEntry("NativePDFViewer", "bool", "__NATIVE_PDF_VIEWER__", "false", ""));
            CfgEntrys.Add("ShowDownloadBtnPDFViewer", new CfgEntry("ShowDownloadBtnPDFViewer", "bool", "__SHOW_DOWNLOAD_BTN_PDF_VIEWER__", "false", ""));
            CfgEntrys.Add("ShowPrintBtnPDFViewer", new CfgEntry("ShowPrintBtnPDFViewer", "bool", "__SHOW_PRINT_BTN_PDF_VIEWER__", "false", ""));
            CfgEntrys.Add("FilePosRelation", new CfgEntry("FilePosRelation", "bool", "__FILE_POS_RELATION__", "false", ""));
            CfgEntrys.Add("NewTaskUI", new CfgEntry("NewTaskUI", "bool", "__NEW_TASK_UI__", "false", ""));
            CfgEntrys.Add("CustomLogo", new CfgEntry("CustomLogo", "bool", "__CUSTOM_LOGO__", "false", ""));
            CfgEntrys.Add("WFDeleteInterval", new CfgEntry("WFDeleteInterval", "int", "__AUTOMATIC_DELETE_INFO__", "0", ""));
            CfgEntrys.Add("SessionTimeOutActive", new CfgEntry("SessionTimeOutActive", "bool", "__SESSION_TIMEOUT_ACTIVE__", "false", ""));
            CfgEntrys.Add("SessionTimeOut", new CfgEntry("SessionTimeOut", "int", "__SESSION_TIMEOUT__", "60", ""));
            // From here on every entry defaults to the empty string.
            CfgEntrys.Add("UserManagement", new CfgEntry("UserManagement", "string", "__USER_MANAGEMENT__", "", ""));
            CfgEntrys.Add("ClientID", new CfgEntry("ClientID", "string", "__CLIENTID__", "", ""));
            CfgEntrys.Add("TenantID", new CfgEntry("TenantID", "string", "__TENANTID__", "", ""));
            CfgEntrys.Add("ClientSecret", new CfgEntry("ClientSecret", "string", "__CLIENTSECRET__", "", ""));
            CfgEntrys.Add("LoginRedirect", new CfgEntry("LoginRedirect", "string", "__LOGINREDIRECT__", "", ""));
            CfgEntrys.Add("LogoutRedirect", new CfgEntry("LogoutRedirect", "string", "__LOGOUTREDIRECT__", "", ""));
            CfgEntrys.Add("LDAPUsername", new CfgEntry("LDAPUsername", "string", "__USERNAME_INFO__", "", ""));
            CfgEntrys.Add("LDAPPassword", new CfgEntry("LDAPPassword", "string", "__PASSWORD_INFO__", "", ""));

            // Check if the LdapRootPath is set to "LOCAL".
            if (Settings.settings.LdapRootPath == "LOCAL")
            {
                // Add the configuration entry for SetupModeActive and set its value to "true".
                CfgEntrys.Add("SetupModeActive", new CfgEntry("SetupModeActive", "bool", "__SETUPMODE__", "true", ""));
            }
            else
            {
                // Add the configuration entry for SetupModeActive and set its value to "false".
                CfgEntrys.Add("SetupModeActive", new CfgEntry("SetupModeActive", "bool", "__SETUPMODE__", "false", ""));
            }
        }
    }
}
