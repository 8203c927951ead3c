using GalveRixLib.DataSources;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace GalveRixLib
{
    /// <summary>
    /// One position (item row) of a task: its ID and a value per column of the item template.
    /// </summary>
    public class ItemSet
    {
        public Guid ID = Guid.NewGuid();
        public List<KeyValue<string, string>> Values = new List<KeyValue<string, string>>();

        public static List<ItemSet> FromSQL(SqlConnection sql, int dbID)
        {
            var ret = new List<ItemSet>();
            var cmd = new SqlCommand(SystemDataSource.ReplaceVars(
                "Use [DB_NAME]; SELECT it.ItemID, ls.ListContent AS ItemValues FROM [DB_PREFIX]Items AS it " +
                "INNER JOIN [DB_PREFIX]Lists AS ls ON it.ItemValues=ls.dbID WHERE it.dbID=@dbID ;"), sql);
            cmd.Parameters.AddWithValue("@dbID", dbID);
            using (var RDR = cmd.ExecuteReader())
            {
                while (RDR.Read())
                {
                    ret.Add(new ItemSet()
                    {
                        ID = Guid.Parse(RDR["ItemID"].ToString()),
                        Values = ToSQL.FromList<KeyValue<string, string>>(RDR["ItemValues"].ToString())
                    });
                }
            }
            return ret;
        }

        public string toQuery(DateTime lastAction, Guid taskId)
        {
            return "INSERT INTO [DB_PREFIX]Items (\"dbID\", \"ItemID\", \"ItemValues\") VALUES ('[DBID]', '"
                + ID.ToString() + "', '" + ToSQL.ListID(Values) + "'); ";
        }
    }
}
