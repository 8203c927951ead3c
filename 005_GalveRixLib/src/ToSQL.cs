using GalveRixLib.DataSources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GalveRixLib
{
    /// <summary>
    /// Literals for the task store's SQL: values go between single quotes, lists are kept as JSON
    /// in the Lists table and texts as rows of the lookup tables, both referenced by their dbID.
    /// </summary>
    public static class ToSQL
    {
        public static string toSQL(bool b) => b ? "1" : "0";
        public static string toSQL(DateTime d) => d.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
        public static string toSQL(decimal d) => d.ToString(CultureInfo.InvariantCulture);
        public static string toSQL(string s) => (s ?? "").Replace("'", "''");
        public static string toSQL(List<string> l) => ListID(l);
        public static string toSQL(List<EString> l) => ListID((l ?? new List<EString>()).Select(e => e.str).ToList());
        public static string toSQL(List<EGUID> l) => ListID((l ?? new List<EGUID>()).Select(e => e.guid).ToList());
        public static string toSQL(List<KeyValue<Guid, Guid>> l) => ListID(l);

        public static string toSQLCaptionID(string s) => SystemDataSource.GetCaptionID(s ?? "").ToString();
        public static string toSQLStringID(string s) => SystemDataSource.GetStringID(s ?? "").ToString();
        public static string toSQLTaskMetaID(string s) => SystemDataSource.GetTaskMetaID(s ?? "").ToString();
        public static string toSQLAttributeMetaID(string s) => SystemDataSource.GetAttributeMetaID(s ?? "").ToString();

        public static string minStringLength(string s, int length) => (s ?? "").PadRight(length);

        public static List<string> ToListString(string s) => FromList<string>(s);
        public static List<EString> ToListEString(string s) => FromList<string>(s).Select(x => new EString() { str = x }).ToList();
        public static List<EGUID> ToListEGuid(string s) => FromList<Guid>(s).Select(x => new EGUID() { guid = x }).ToList();
        public static List<KeyValue<Guid, Guid>> ToFilePositionRelations(string s) => FromList<KeyValue<Guid, Guid>>(s);

        internal static string ListID<T>(List<T> l) => SystemDataSource.GetListID(JsonConvert.SerializeObject(l ?? new List<T>())).ToString();

        internal static List<T> FromList<T>(string s) => string.IsNullOrEmpty(s) ? new List<T>() : JsonConvert.DeserializeObject<List<T>>(s);
    }
}
