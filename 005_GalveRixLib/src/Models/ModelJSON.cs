/*
 * Data shapes, made only of properties, for serialized settings and request bodies: stamp files,
 * login and user data, maintenance notices, query edits, per-user view settings, table state,
 * workflow list and area layouts, alternative folder paths, and process-archive item definitions.
 * Apart from SystemConditions' constructors there is no logic; properties without initializers
 * stay null, 0 or false when the source leaves them out. SystemConditions carries the four values
 * that DataSource.ReplaceSystemCondition puts into queries.
 */
using System.Collections.Generic;
using Microsoft.Graph.Models;

namespace GalveRixLib.Models
{
    public class StampFileModelJSON
    {
        public string? ID { get; set; }

        public string? Name { get; set; }

        public string? FileName { get; set; }

        public string? FileType { get; set; }

        /// <summary>
        /// Width and Height are ints and are 0 when absent.
        /// </summary>
        public int Width { get; set; }

        public int Height { get; set; }

        public bool UserCanModfiySize { get; set; }

        public StampPermissions? Permissions { get; set; }
    }

    public class LDAPLogin
    {
        /// <summary>
        /// Both values are plain strings; nothing here transforms them.
        /// </summary>
        public string? Username { get; set; }

        public string? Password { get; set; }
    }

    public class Maintenance
    {
        /// <summary>
        /// Every field except Active is a string; Date1/Time1 and Date2/Time2 are kept as separate
        /// text, and nothing here parses or checks them.
        /// </summary>
        public string? Id { get; set; }
        public string? Message { get; set; }
        public string? Status { get; set; }
        public string? Date1 { get; set; }
        public string? Time1 { get; set; }
        public string? Date2 { get; set; }
        public string? Time2 { get; set; }
        public bool Active { get; set; }
    }

    public class ManualUserModel
    {
        public string Login { get; set; }

        /// <summary>
        /// CurrentPassword sits next to Password, so one message can carry both the old and the new
        /// value.
        /// </summary>
        public string CurrentPassword { get; set; }

        public string Password { get; set; }

        public string EMail { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// A string, not a number; the allowed values are not restricted here.
        /// </summary>
        public string UserLvl { get; set; }

        public List<string> Groups { get; set; }
    }

    public class QueryModel
    {
        public string name {  get; set; }
        public string oldName { get; set; }
        public string content { get; set; }

        /// <summary>
        /// Free text; its allowed values are not checked here.
        /// </summary>
        public string action { get; set; }
    }
    
    // represents current job of a user
    public class SystemConditions
    {
        /// <summary>
        /// Stores the values exactly as given; the data sources escape them before calling this,
        /// because ReplaceSystemCondition inserts them without change.
        /// </summary>
        public SystemConditions(string taskType, string wfType, string captions, string userLanguage)
        {
            this.UserLanguage = userLanguage;
            this.TaskType = taskType;
            this.WFType = wfType;
            this.Caption = captions;
        }
        /// <summary>
        /// Copies the Job's fields without escaping and defaults the language to "en-EN"; a null
        /// job throws NullReferenceException.
        /// </summary>
        public SystemConditions(Job job, string language="en-EN" ) {
            this.UserLanguage = language;
            this.TaskType = job.JobType;
            this.WFType = job.WorkFlowType;
            this.Caption = job.Caption;
        }
        public string TaskType { get; set; }
        public string WFType { get; set; }
        public string Caption { get; set; }
        public string UserLanguage { get; set; }
        
    }

    

    /// <summary>
    /// Eight independent flags, all false unless set.
    /// </summary>
    public class TaskProperties
    {
        public bool Action { get; set; }

        public bool Attributes { get; set; }

        public bool Positions { get; set; }

        public bool MandatoryDocuments { get; set; }

        public bool files { get; set; }

        public bool Users { get; set; }

        public bool Groups { get; set; }

        public bool FilePositionRelations { get; set; }
    }

    public class UserConfigModel
    {
        public string? favoriteTab { get; set; }

        public string? latestTab { get; set; }

        /// <summary>
        /// An int that defaults to 0 when absent.
        /// </summary>
        public int latestRestriction { get; set; }

        public string? ZoomLevel { get; set; }

        public string? viewOfHistory { get; set; }

        public string? fileView { get; set; }

        public string? maintanance {get;set;}

        public bool AutoOpenNextTask { get; set; }

        public bool includeDeputy { get; set; }

        public bool includeOwn { get; set; }

        public bool showEmptyTabs { get; set; }

        public bool showHintContainer { get; set; }

        /// <summary>
        /// The two order arrays hold strings in sequence; nothing here checks them against known
        /// names.
        /// </summary>
        public string[]? settingsOrder { get; set; }

        public string[]? actionSettingsOrder { get; set; }

        /// <summary>
        /// The three nested settings have no initializers, so callers get null when the JSON leaves
        /// them out.
        /// </summary>
        public TaskSettingsModel taskSettings { get; set; }
        
        public List<UserConfig> userConfig { get; set; }

        public List<TableSettings> tableSettings { get; set; }

        public List<AreaVisibility>? areaVisibility { get; set; }


    }

    #region UserConfig-Class

    // Class to serialize for the userconfig.json
    public class UserConfig
    {
        /// <summary>
        /// Each ColumnConfig pairs a title and type with a bool visibility.
        /// </summary>
        public List<ColumnConfig> columns { get; set; }
    }
    public class ColumnConfig
    {
        public string title { get; set; }
        public string type { get; set; }
        public bool visibility { get; set; }
    }
    #endregion

    #region TaskSettings-Class

    public class TaskSettingsModel
    {
        /// <summary>
        /// One CollapseModel per taskType, each holding a ContainerModel with two bool flags.
        /// </summary>
        public List<CollapseModel> collapse { get; set; }
    }

    public class CollapseModel
    {
        public ContainerModel container { get; set; }
        public string taskType { get; set; }
    }

    public class ContainerModel
    {
        public bool attribute { get; set; }
        public bool file { get; set; }

    }
    #endregion



    #region Deklarationen für die Settingsconfig.json

    public class TableSettings
    {
        public string TableName { get; set; }
        /// <summary>
        /// Holds plain string keys; their meaning depends on the consumer.
        /// </summary>
        public string[] persistentStateKeys { get; set; }

        public columnSorting columnSorting { get; set; }
        
        /// <summary>
        /// Typed object[] so entries of any type can be stored, while manualColumnMove is limited
        /// to ints.
        /// </summary>
        public object[] manualColumnWidths { get; set; }
        public int[] manualColumnMove { get; set; }
        
    }

    public class columnSorting
    {
        public bool headerAction { get; set; }
        public bool indicator { get; set; }
        /// <summary>
        /// Each initialConfig pairs an int column index with a sortOrder string.
        /// </summary>
        public List<initialConfig> initialConfig { get; set; }
        public bool sortEmptyCells { get; set; }
    }

    public class initialConfig
    {
        public int column { get; set; }
        public string sortOrder { get; set; }
    }


    public class AreaVisibility
    {
        public string? Name { get; set; }

        /// <summary>
        /// Defaults to false when absent.
        /// </summary>
        public bool Expanded { get; set; }
    }


    #region wfListConfig.json Classes

    public class wfListConfigModel
    {
        public string? version { get; set; }

        /// <summary>
        /// An area refers to lists through wfLists entries, while the list definitions themselves
        /// sit in the separate lists collection.
        /// </summary>
        public List<DetailedAreaModel>? areas { get; set; }

        public List<DetailedListModel>? lists { get; set; }
    }

    public class DetailedAreaModel
    {
        public string? title { get; set; }

        public wfLists? wfLists { get; set; }

        /// <summary>
        /// DefaultValueAttribute does not initialize the property, which still starts as null; it
        /// only tells serializers that read the attribute what the default is.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string? doneFolder { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string? newFolder { get; set; }
    }

    public class wfLists
    {
        public List<ListIndex>? lists { get; set; }
    }

    public class ListIndex
    {
        /// <summary>
        /// Both values are strings; visibility here is text, while ColumnConfig.visibility is a
        /// bool.
        /// </summary>
        public string? indexOfList { get; set; }

        public string? visibility { get; set; }
    }

    public class ListModel
    {
        public List<DetailedListModel>? lists { get; set; }
    }

    public class DetailedListModel
    {
        public string? title { get; set; }

        /// <summary>
        /// Each nested object wraps a single list, so the JSON has one extra level around types,
        /// columns and the group-and-user entries.
        /// </summary>
        public wfTypes? wfTypes { get; set; }

        public wfListColumns? wfListColumns { get; set; }

        public allowNewWorkflow? allowNewWorkflow { get; set; }

        public userVisibility? userVisibility { get; set; }

        public export? export { get; set; }

        public globalActions? globalActions { get; set; }
    }

    public class wfTypes
    {
        public List<types>? types { get; set; }
    }

    public class types
    {
        public string? title { get; set; }

        public string? visibility { get; set; }
    }

    public class wfListColumns
    {
        public List<columns>? columns { get; set; }
    }

    public class columns
    {
        public string? title { get; set; }

        public string? type { get; set; }

        public string? visibility { get; set; }
    }

    public class allowNewWorkflow
    {
        /// <summary>
        /// allowNewWorkflow, userVisibility and ActionConfig reuse the same groupAndUser entry
        /// shape.
        /// </summary>
        public List<groupAndUser>? groupAndUser { get; set; }
    }

    public class userVisibility
    {
        public List<groupAndUser>? groupAndUser { get; set; }
    }

    public class export
    {
        /// <summary>
        /// A string, not a bool.
        /// </summary>
        public string? ExportCSV { get; set; }
    }

    public class globalActions
    {
        public List<ActionConfig>? actions { get; set; }
    }

    public class ActionConfig
    {
        /// <summary>
        /// Not marked nullable, unlike the other ActionConfig property, but it has no initializer
        /// and is null when absent.
        /// </summary>
        public string name { get; set; }

        public List<groupAndUser>? groupAndUser { get; set; }

    }

    public class groupAndUser
    {
        public string? id { get; set; }

        public string? fullname { get; set; }

        /// <summary>
        /// id, fullname and type are all optional strings.
        /// </summary>
        public string? type { get; set; }
    }

    #region DeviatingPassClasses


    /// <summary>
    /// Unlike DetailedAreaModel, which holds one string per folder, each side here is a list of
    /// DeviatingFolder entries.
    /// </summary>
    public class DeviatingPaths
    {
        public List<DeviatingFolder>? doneFolder { get; set; }
        public List<DeviatingFolder>? newFolder { get; set; }
    }

    public class DeviatingFolder
    {   
        /// <summary>
        /// One path applies to every workflow type in this list.
        /// </summary>
        public List<string>? wfTypes { get; set; }
        public string? path { get; set; }
    }

    public class ConfigNameModel
    {
        public string? AreaName { get; set; }
        
        /// <summary>
        /// Stores list names as strings rather than DetailedListModel objects.
        /// </summary>
        public List<string>? listNames { get; set; }

        public string? newFolder { get; set; }

        public string? doneFolder { get; set; }


    }


    #endregion




    #endregion


    #region processArchiv.json Classes

    public class wfTableConfigModel
    {
        public string? entryName { get; set; }

        /// <summary>
        /// Holds a single ItemModel even though the name is plural; the individual entries are in
        /// its ItemDefinitions list.
        /// </summary>
        public ItemModel? items { get; set; }
    }

    public class ItemModel
    {
        /// <summary>
        /// Both conditions are kept as text; nothing here evaluates them.
        /// </summary>
        public string? DeletableCondition { get; set; }

        public string? ReadonlyCondition { get; set; }

        public string? TemplateName { get; set; }

        /// <summary>
        /// Each entry describes one field.
        /// </summary>
        public List<ItemDefinitions>? ItemDefinitions { get; set; }
    }

    public class ItemDefinitions
    {
        public string? AutoCompleteDataSource { get; set; }

        public string? DecPlaces { get; set; }

        public string? DisplayName { get; set; }

        public string? isVisible { get; set; }

        /// <summary>
        /// Every ItemDefinitions property is a string, including the numeric- and flag-like ones
        /// such as MaxVal, DecPlaces and IsRequired; nothing here converts them.
        /// </summary>
        public string? MaxVal { get; set; }

        public string? MinVal { get; set; }

        public string? AutoSum { get; set; }

        public string? Name { get; set; }

        public string? DefaultValue { get; set; }

        public string? ReadOnly { get; set; }

        public string? IsRequired { get; set; }

        public string? IsDeletable { get; set; }

        public string? RegEx { get; set; }

        public string? resultSuggestion { get; set; }

        public string? Type { get; set; }

        /// <summary>
        /// Another string flag, like AutoSum.
        /// </summary>
        public string? AutoSumReversed { get; set; }
    }

    #endregion

    #endregion
}
