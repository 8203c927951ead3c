/*
 * Represents one workflow attribute, with separate typed slots for each kind of value. FromSQL
 * loads an attribute row together with its caption, strings and metadata, and tags it with the
 * given task ID. It then turns the stored type name into Type and copies the matching slot into
 * Value. toQuery logs the values and builds INSERT text with the [DB_PREFIX] and [DBID] tokens
 * left in place. That text stores Value's string form as valString and adds the valDateTime column
 * only when a date is set.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using GalveRixLib.DataSources;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalveRixLib
{
    public class WFAttribute
    {
        #region Public Fields

        public Guid TaskID;
        public string Caption;
        public string Description;
        public string ExtendedDescription;
        public string valListString;
        public string valString;
        /// <summary>
        /// Serialized to JSON as the member name, so renaming a member changes both the JSON and
        /// the type text that toQuery stores and FromSQL matches.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public AttributeType Type;
        public DateTime? valDateTime;
        public decimal valDouble;
        public int valInt;
        /// <summary>
        /// Parsed from valListString by ToSQL.ToListString when loading.
        /// </summary>
        public List<string> valList;
        /// <summary>
        /// Holds whichever typed slot Type selects: valString for Text, Memo and List, and valBool,
        /// valDateTime, valInt, valDouble or valList for the others. It stays null when the stored
        /// type name matches none of these.
        /// </summary>
        public object Value;
        public bool ValueRangeActive;
        public string MaxValue;
        public string MinValue;
        public bool AllowSqlOnly;
        public bool valBool;
        public bool IsSqlFilter;
        public bool IsMandatory;
        public string IsVisible;
        public string ReadOnly;

        #endregion Public Fields
        #region Public Properties

        public string AutoCompleteDataSource = "";
        public string BorderColor = "";
        public string RegEx = "";
        public string RegExExample = "";
        public string QueryName = "";
        /// <summary>
        /// Defaults to 2, and FromSQL overwrites it with the stored column value.
        /// </summary>
        public int precision = 2;

        #endregion Public Properties
        #region Public Enums

        /// <summary>
        /// Type text is stored by name, and FromSQL maps only eight of these names back: Text,
        /// Memo, List, Bool, DateTime, Int, Double and MultiValue. Any other stored name leaves
        /// Type at its default, Text (the first member), with Value null.
        /// </summary>
        public enum AttributeType
        {
            Text,
            Double,
            Int,
            DateTime,
            Bool,
            List,
            Separator,
            Memo,
            MultiValue,
            // the type names of the capture engine (DPC)
            BOOLEAN,
            STRING,
            DATETIME,
            DECIMAL,
            INTEGER,
            NOTHING,
            REGIONALSTRING,
            STRINGFROMLIST,
            STRINGLIST
        }
        #endregion Public Enums
        #region Public Methods

        /// <summary>
        /// Returns one attribute per row found for dbID, each tagged with the TaskID argument. The
        /// connection must already be open and stays open afterwards.
        /// </summary>
        public static List<WFAttribute> FromSQL(SqlConnection sql, int dbID, Guid TaskID)
        {
            var ret = new List<WFAttribute>();

            // Ten INNER JOINs resolve the caption, two strings and seven metadata values. If any
            // referenced row is missing, the attribute is dropped from the result. The USE
            // statement also changes the connection's current database for later commands.
            var cmd = new SqlCommand(SystemDataSource.ReplaceVars(""
            + "Use [DB_NAME]; "
            + "SELECT att.ReadOnly, att.IsVisible, att.IsMandatory, att.isSqlFilter, att.valBool, att.valInt, att.valDouble, att.valDateTime, att.precision, "
            + "cp.Caption AS Caption, "
            + "vl.StringValue AS valListString, "
            + "vs.StringValue AS valString, "
            + "ac.Value AS AutoCompleteDataSource, "
            + "bc.Value AS BorderColor, "
            + "ds.Value AS Description, "
            + "rx.Value AS RegEx, "
            + "re.Value AS RegExExample, "
            + "qn.Value AS QueryName, "
            + "tp.Value AS AttributeType "
            + "FROM [DB_PREFIX]Attributes AS att "
            + "INNER JOIN [DB_PREFIX]Captions AS cp ON att.Caption=cp.dbID "
            + "INNER JOIN [DB_PREFIX]Strings AS vl ON att.valListString=vl.dbID "
            + "INNER JOIN [DB_PREFIX]Strings AS vs ON att.valString=vs.dbID "
            + "INNER JOIN [DB_PREFIX]AttributeMetaData AS ac ON att.AutoCompleteDataSource=ac.dbID "
            + "INNER JOIN [DB_PREFIX]AttributeMetaData AS bc ON att.BorderColor=bc.dbID "
            + "INNER JOIN [DB_PREFIX]AttributeMetaData AS ds ON att.Description=ds.dbID "
            + "INNER JOIN [DB_PREFIX]AttributeMetaData AS rx ON att.RegEx=rx.dbID "
            + "INNER JOIN [DB_PREFIX]AttributeMetaData AS re ON att.RegExExample=re.dbID "
            + "INNER JOIN [DB_PREFIX]AttributeMetaData AS qn ON att.QueryName=qn.dbID "
            + "INNER JOIN [DB_PREFIX]AttributeMetaData AS tp ON att.AttributeType=tp.dbID "
            + "WHERE att.dbID='" + dbID + "' ;"
            ), sql);
            var RDR = cmd.ExecuteReader();
            while (RDR.Read())
            {
                var att = new WFAttribute();

                var fieldList = new List<string>();
                for (var i = 0; i < RDR.FieldCount; i++)
                {
                    fieldList.Add(RDR.GetName(i));
                }
                // TaskID comes from the argument, not from the row.
                att.TaskID = TaskID;
                att.AutoCompleteDataSource = RDR["AutoCompleteDataSource"].ToString();
                att.BorderColor = RDR["BorderColor"].ToString();
                att.Caption = RDR["Caption"].ToString();
                att.Description = RDR["Description"].ToString();
                att.RegEx = RDR["RegEx"].ToString();
                att.RegExExample = RDR["RegExExample"].ToString();
                att.QueryName = RDR["QueryName"].ToString();
                att.valString = RDR["valString"].ToString();
                att.valListString = RDR["valListString"].ToString();
                // The list form is derived from the list string just read, so the two fields agree
                // after loading.
                att.valList = ToSQL.ToListString(att.valListString);
                att.valDouble = Convert.ToDecimal(RDR["valDouble"]);
                att.valInt = Convert.ToInt32(RDR["valInt"]);
                // A NULL date reads back as an empty string, so this check leaves valDateTime null
                // for NULL columns.
                if (RDR["valDateTime"].ToString() != "")
                {
                    // The boxed column value is unboxed as a nullable DateTime, and its Value is
                    // taken.
                    att.valDateTime = ((RDR["valDateTime"]) as DateTime?).Value;
                }

                att.valBool = bool.Parse(RDR["valBool"].ToString());
                att.IsSqlFilter = bool.Parse(RDR["IsSqlFilter"].ToString());
                att.IsMandatory = bool.Parse(RDR["IsMandatory"].ToString());
                att.precision = Convert.ToInt32(RDR["precision"]);
                // IsVisible and ReadOnly are kept as their column text, not parsed as bools.
                att.IsVisible = RDR["IsVisible"].ToString();
                att.ReadOnly = RDR["ReadOnly"].ToString();
                // Chooses Type and Value from the stored type text using exact, case-sensitive
                // comparisons. For example, "Int" with valInt 5 sets Type to Int and Value to the
                // boxed 5, while "int" matches nothing.
                var type = RDR["AttributeType"].ToString();
                if (type == "Text")
                {
                    att.Type = AttributeType.Text;
                    att.Value = att.valString;
                }
                else if (type == "Memo")
                {
                    att.Type = AttributeType.Memo;
                    att.Value = att.valString;
                }
                else if (type == "List")
                {
                    att.Type = AttributeType.List;
                    att.Value = att.valString;
                }
                else if (type == "Bool")
                {
                    att.Type = AttributeType.Bool;
                    att.Value = att.valBool;
                }
                else if (type == "DateTime")
                {
                    att.Type = AttributeType.DateTime;
                    att.Value = att.valDateTime;
                }
                else if (type == "Int")
                {
                    att.Type = AttributeType.Int;
                    att.Value = att.valInt;
                }
                else if (type == "Double")
                {
                    att.Type = AttributeType.Double;
                    att.Value = att.valDouble;
                }
                else if (type == "MultiValue")
                {
                    att.Type = AttributeType.MultiValue;
                    att.Value = att.valList;
                }

                ret.Add(att);
            }

            RDR.Close();

            return ret;
        }

        /// <summary>
        /// Builds INSERT text for this attribute after printing its Value and valString to the
        /// console. With a date set, the column and value lists each hold 20 entries; without one,
        /// 19. They are matched by position.
        /// </summary>
        public string toQuery(DateTime la, Guid TaskID)
        {
            var ret = "";
            // Replacing a null Value with an empty string lets the logging and the valString
            // column below call Value.ToString(). This also changes the object's own Value.
            if (Value == null)
                Value = "";
            // Errors here, including any from the string-ID lookup, only print "Error at att" with
            // the caption and do not stop the query from being built.
            try
            {
                if (Value == null)
                {
                    Console.WriteLine(ToSQL.minStringLength(Caption, 12) + " Attribute val: null");
                }
                else
                {
                    Console.WriteLine(ToSQL.minStringLength(Caption, 12) + " Attribute val: " + Value.ToString() + " id:" + ToSQL.toSQLStringID(Value.ToString()));
                }
            }
            catch
            {
                System.Console.WriteLine("Error at att: " + Caption);
            }

            try
            {
                if (valString == null)
                {
                    Console.WriteLine(ToSQL.minStringLength(Caption, 12) + " Attribute valString: null");
                }
                else
                {
                    Console.WriteLine(ToSQL.minStringLength(Caption, 12) + " Attribute valString: " + valString + " id:" + ToSQL.toSQLStringID(valString));
                }
            }
            catch
            {
                System.Console.WriteLine("Error at att: " + Caption);
            }
            ret += "INSERT INTO [DB_PREFIX]Attributes (";
            ret += "\"dbID\", ";
            ret += "\"Caption\", ";
            ret += "\"AutoCompleteDataSource\", ";
            ret += "\"BorderColor\", ";
            ret += "\"Description\", ";
            ret += "\"RegEx\", ";
            ret += "\"RegExExample\", ";
            ret += "\"QueryName\", ";
            ret += "\"valListString\", ";
            ret += "\"valString\", ";
            ret += "\"AttributeType\", ";
            // The valDateTime column name and its value are both added under the same HasValue
            // check, which keeps the two lists aligned; a null date leaves the column out of the
            // statement.
            if (valDateTime.HasValue)
                ret += "\"valDateTime\", ";
            ret += "\"valDouble\", ";
            ret += "\"valInt\", ";
            ret += "\"valBool\", ";
            ret += "\"IsSqlFilter\", ";
            ret += "\"IsMandatory\", ";
            ret += "\"precision\", ";
            ret += "\"IsVisible\", ";
            ret += "\"ReadOnly\" ";
            ret += ") ";

            ret += "VALUES (";
            // The row ID stays as the [DBID] token for the caller to replace.
            ret += "'[DBID]', ";
            ret += "'" + ToSQL.toSQLCaptionID(Caption) + "', ";
            ret += "'" + ToSQL.toSQLAttributeMetaID(AutoCompleteDataSource) + "', ";
            ret += "'" + ToSQL.toSQLAttributeMetaID(BorderColor) + "', ";
            ret += "'" + ToSQL.toSQLAttributeMetaID(Description) + "', ";
            ret += "'" + ToSQL.toSQLAttributeMetaID(RegEx) + "', ";
            ret += "'" + ToSQL.toSQLAttributeMetaID(RegExExample) + "', ";
            ret += "'" + ToSQL.toSQLAttributeMetaID(QueryName) + "', ";
            ret += "'" + ToSQL.toSQLStringID(valListString) + "', ";
            // The valString column receives Value's string form, not the valString field. For an
            // Int attribute with Value 5, it gets the string ID of "5", while the valInt column
            // also gets 5.
            ret += "'" + ToSQL.toSQLStringID(Value.ToString()) + "', ";
            // Type is stored as its member name through the metadata table, which is the text
            // FromSQL later reads back as AttributeType.
            ret += "'" + ToSQL.toSQLAttributeMetaID(Type.ToString()) + "', ";
            if (valDateTime.HasValue)
                ret += "'" + ToSQL.toSQL(valDateTime.Value) + "', ";
            ret += "'" + ToSQL.toSQL(valDouble) + "', ";
            // valInt and precision are written with plain ToString, while the other values go
            // through ToSQL helpers.
            ret += "'" + valInt.ToString() + "', ";
            ret += "'" + ToSQL.toSQL(valBool) + "', ";
            ret += "'" + ToSQL.toSQL(IsSqlFilter) + "', ";
            ret += "'" + ToSQL.toSQL(IsMandatory) + "', ";
            ret += "'" + precision.ToString() + "', ";
            ret += "'" + ToSQL.toSQL(IsVisible) + "', ";
            ret += "'" + ToSQL.toSQL(ReadOnly) + "' ";
            ret += "); ";

            return ret;
        }

        #endregion Public Methods
    }
}
