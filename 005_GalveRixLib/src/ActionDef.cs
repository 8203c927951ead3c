/*
 * Loads the definition of a workflow action from SQL Server and turns one back into INSERT
 * statement text. FromSQL runs one query that joins the action row to its caption and to seven
 * list rows, then parses each stored list string into typed lists through the ToSQL helpers. It
 * also derives the two DPC lists from the plain mandatory lists. ToQuery goes the other way: it
 * serializes the fields into an INSERT whose table prefix and row ID are left as placeholder
 * tokens. The DPC lists are not written by ToQuery; they exist only after loading.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using GalveRixLib.DataSources;

// sets how to progress with the WF

namespace GalveRixLib
{
    public class ActionDef
    {
        public string Caption;
        /// <summary>
        /// Unlike the other lists, GroupNames has no initializer, so it stays null until FromSQL or
        /// a caller assigns it.
        /// </summary>
        public List<EString> GroupNames;
        public bool IsMainAction;
        public bool NeedsConfirmation;
        public bool NeedsSignature;
        public bool NeedsGroup;
        public bool NeedsUser;
        public bool CheckMandatoryDocuments;
        public bool CheckComment;
        public bool WaitForFollowingTask;

        public List<string> MandatoryAttributes = new List<string>();
        /// <summary>
        /// Mirrors MandatoryAttributes with each name wrapped in an EString; FromSQL rebuilds it
        /// from the plain list, and ToQuery does not store it.
        /// </summary>
        public List<EString> MandatoryAttributesDPC = new List<EString>();
        public List<string> MandatoryItemColumns = new List<string>();
        public List<EString> MandatoryItemColumnsDPC = new List<EString>();

        /// <summary>
        /// The user lists hold EGUID values and the group lists hold EString values; FromSQL
        /// replaces these initial empty lists with parsed ones.
        /// </summary>
        public List<EGUID> SelectableUsers = new List<EGUID>();
        public List<EString> SelectableGroups = new List<EString>();

        public List<EGUID> ExecutableByUsers = new List<EGUID>();
        public List<EString> ExecutableByGroups = new List<EString>();

        public string ButtonColor = "";
        public string BorderColor = "";

        /// <summary>
        /// Kept as raw text; this class only loads and stores it and never evaluates it.
        /// </summary>
        public string ExecutableByCondition = "";

        public string Description = "";
        /// <summary>
        /// Returns one ActionDef per row the query yields for the given dbID, or an empty list when
        /// there is none. The connection must already be open, and it stays open afterwards.
        /// </summary>
        public static List<ActionDef> FromSQL(SqlConnection sql, int dbID)
        {
            var ret = new List<ActionDef>();

            // ReplaceVars fills the [DB_NAME] and [DB_PREFIX] tokens. The USE statement switches
            // the connection's current database, and that switch persists after this command.
            // Because every join is an INNER JOIN, an action whose caption or any of its seven
            // list rows is missing yields no row and is left out of the result.
            var cmd = new SqlCommand(SystemDataSource.ReplaceVars(""
            + "Use [DB_NAME]; "
            + "SELECT ad.IsMainAction, ad.NeedsConfirmation , ad.NeedsSignature , ad.NeedsGroup , ad.NeedsUser , ad.CheckMandatoryDocuments , ad.CheckComment , ad.WaitForFollowingTask , ad.ExecutableByCondition , ad.Description ,"
            + "cp.Caption AS Caption, "
            + "ma.ListContent AS MandatoryAttributes, "
            + "mi.ListContent AS MandatoryItemColumns, "
            + "su.ListContent AS SelectableUsers, "
            + "sg.ListContent AS SelectableGroups, "
            + "vu.ListContent AS ExecutableByUsers, "
            + "vg.ListContent AS ExecutableByGroups, "
            + "gn.ListContent AS GroupNames "
            + "FROM [DB_PREFIX]ActionDefinitions AS ad "
            + "INNER JOIN [DB_PREFIX]Captions AS cp ON ad.Caption=cp.dbID  "
            + "INNER JOIN [DB_PREFIX]Lists AS ma ON ad.MandatoryAttributes=ma.dbID "
            + "INNER JOIN [DB_PREFIX]Lists AS mi ON ad.MandatoryItemColumns=mi.dbID "
            + "INNER JOIN [DB_PREFIX]Lists AS su ON ad.SelectableUsers=su.dbID "
            + "INNER JOIN [DB_PREFIX]Lists AS sg ON ad.SelectableGroups=sg.dbID "
            + "INNER JOIN [DB_PREFIX]Lists AS vu ON ad.ExecutableByUsers=vu.dbID "
            + "INNER JOIN [DB_PREFIX]Lists AS vg ON ad.ExecutableByGroups=vg.dbID "
            + "INNER JOIN [DB_PREFIX]Lists AS gn ON ad.GroupNames=gn.dbID "
            + "WHERE ad.dbID='" + dbID + "' ;"
            ), sql);
            var RDR = cmd.ExecuteReader();
            while (RDR.Read())
            {
                var ad = new ActionDef();
                var fieldList = new List<string>();
                for (var i = 0; i < RDR.FieldCount; i++)
                {
                    fieldList.Add(RDR.GetName(i));
                }

                // Caption holds the caption text from the Captions table, not the numeric
                // reference kept in ActionDefinitions.
                ad.Caption = RDR["Caption"].ToString();
                // Each list column arrives as a single ListContent string, which the ToSQL helper
                // splits into a list of the needed element type.
                ad.GroupNames = ToSQL.ToListEString(RDR["GroupNames"].ToString());
                ad.MandatoryAttributes = ToSQL.ToListString(RDR["MandatoryAttributes"].ToString());
                ad.MandatoryAttributesDPC = new List<EString>();
                // Wraps each name in order, so a parsed list "A","B" yields two EStrings with str
                // "A" and "B".
                foreach (var item in ad.MandatoryAttributes)
                {
                    ad.MandatoryAttributesDPC.Add(new EString() { str = item });
                }
                ad.MandatoryItemColumns = ToSQL.ToListString(RDR["MandatoryItemColumns"].ToString());
                ad.MandatoryItemColumnsDPC = new List<EString>();
                foreach (var item in ad.MandatoryItemColumns)
                {
                    ad.MandatoryItemColumnsDPC.Add(new EString() { str = item });
                }
                ad.SelectableUsers = ToSQL.ToListEGuid(RDR["SelectableUsers"].ToString());
                ad.SelectableGroups = ToSQL.ToListEString(RDR["SelectableGroups"].ToString());
                ad.ExecutableByUsers = ToSQL.ToListEGuid(RDR["ExecutableByUsers"].ToString());
                ad.ExecutableByGroups = ToSQL.ToListEString(RDR["ExecutableByGroups"].ToString());
                ad.ExecutableByCondition = RDR["ExecutableByCondition"].ToString();

                ad.Description = RDR["Description"].ToString();
                // A bit column reads back as the text "True" or "False", which bool.Parse accepts.
                // A NULL column reads back as an empty string, and bool.Parse rejects that with a
                // FormatException.
                ad.IsMainAction = bool.Parse(RDR["IsMainAction"].ToString());
                ad.NeedsConfirmation = bool.Parse(RDR["NeedsConfirmation"].ToString());
                ad.NeedsSignature = bool.Parse(RDR["NeedsSignature"].ToString());
                ad.NeedsGroup = bool.Parse(RDR["NeedsGroup"].ToString());
                ad.NeedsUser = bool.Parse(RDR["NeedsUser"].ToString());
                ad.CheckMandatoryDocuments = bool.Parse(RDR["CheckMandatoryDocuments"].ToString());
                ad.CheckComment = bool.Parse(RDR["CheckComment"].ToString());
                ad.WaitForFollowingTask = bool.Parse(RDR["WaitForFollowingTask"].ToString());


                ret.Add(ad);
            }

            // Only the reader is closed here; the connection belongs to the caller.
            RDR.Close();

            return ret;
        }

        /// <summary>
        /// Builds INSERT text for one action. The 19 names in the column list and the 19 entries in
        /// VALUES are matched by position, so a column added or moved in one list must be changed
        /// the same way in the other. The [DB_PREFIX] and [DBID] tokens are not replaced here.
        /// </summary>
        public string ToQuery()
        {
            var ret = "";
            ret += "INSERT INTO [DB_PREFIX]ActionDefinitions (";
            ret += "\"dbID\", ";
            ret += "\"Caption\", ";
            ret += "\"MandatoryAttributes\", ";
            ret += "\"MandatoryItemColumns\", ";
            ret += "\"SelectableUsers\", ";
            ret += "\"SelectableGroups\", ";
            ret += "\"ExecutableByUsers\", ";
            ret += "\"ExecutableByGroups\", ";
            ret += "\"ExecutableByCondition\", ";
            ret += "\"Description\", ";
            ret += "\"GroupNames\", ";
            ret += "\"IsMainAction\", ";
            ret += "\"NeedsConfirmation\", ";
            ret += "\"NeedsSignature\", ";
            ret += "\"NeedsGroup\", ";
            ret += "\"NeedsUser\", ";
            ret += "\"CheckMandatoryDocuments\", ";
            ret += "\"CheckComment\", ";
            ret += "\"WaitForFollowingTask\" ";
            ret += ") ";

            ret += "VALUES (";
            // The row ID is left as the [DBID] token for whoever runs the statement to fill in.
            ret += "'[DBID]', ";
            // The caption is stored as a Captions reference obtained from its text, which mirrors
            // the join FromSQL uses to read it back.
            ret += "'" + ToSQL.toSQLCaptionID(Caption) + "', ";
            // Each list goes through the matching ToSQL.toSQL overload to become the single stored
            // string that FromSQL later parses with ToSQL.ToList*.
            ret += "'" + ToSQL.toSQL(MandatoryAttributes) + "', ";
            ret += "'" + ToSQL.toSQL(MandatoryItemColumns) + "', ";
            ret += "'" + ToSQL.toSQL(SelectableUsers) + "', ";
            ret += "'" + ToSQL.toSQL(SelectableGroups) + "', ";
            ret += "'" + ToSQL.toSQL(ExecutableByUsers) + "', ";
            ret += "'" + ToSQL.toSQL(ExecutableByGroups) + "', ";
            ret += "'" + ToSQL.toSQL(ExecutableByCondition) + "', ";
            ret += "'" + ToSQL.toSQL(Description) + "', ";
            ret += "'" + ToSQL.toSQL(GroupNames) + "', ";
            ret += "'" + ToSQL.toSQL(IsMainAction) + "', ";
            ret += "'" + ToSQL.toSQL(NeedsConfirmation) + "', ";
            ret += "'" + ToSQL.toSQL(NeedsSignature) + "', ";
            ret += "'" + ToSQL.toSQL(NeedsGroup) + "', ";
            ret += "'" + ToSQL.toSQL(NeedsUser) + "', ";
            ret += "'" + ToSQL.toSQL(CheckMandatoryDocuments) + "', ";
            ret += "'" + ToSQL.toSQL(CheckComment) + "', ";
            ret += "'" + ToSQL.toSQL(WaitForFollowingTask) + "' ";
            ret += "); ";

            return ret;
        }
    }
}
