/*
 * Describes a required document type with minimum and maximum counts, read from and written to SQL
 * Server. FromSQL builds a list for one dbID from the table joined to Captions, and toQuery
 * produces the matching INSERT text for one entry.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace GalveRixLib
{
    public class MandatoryDocumentsDescription
    {
        public string sorting = "FileTime-ASC";
        public string DocumentType = "";
        public int Max;
        public int Min;
        public List<EString> AllowedFileTypes = new List<EString>();
        public int MaxFileSize;
        public bool UserCanAnnotate;

        public static List<MandatoryDocumentsDescription> FromSQL(SqlConnection sql, int dbID)
        {
            List<MandatoryDocumentsDescription> l = new List<MandatoryDocumentsDescription>();
            // [DB_NAME] and [DB_PREFIX] are placeholders that ReplaceVars fills in before the
            // command runs; the join turns the stored caption ID into its caption text.
            string qr =
            "Use [DB_NAME]; " +
            "SELECT mdd.*, " +
            "cp.Caption AS DType " +
            "FROM [DB_PREFIX]MandatoryDocumentsDescription AS mdd " +
            "INNER JOIN [DB_PREFIX]Captions AS cp ON mdd.DocumentType=cp.dbID  " +
            "WHERE mdd.dbID='" + dbID.ToString() +
            "' ORDER BY mdd.DocumentType DESC ;";
            SqlCommand q = new SqlCommand(DataSources.SystemDataSource.ReplaceVars(qr), sql);

            SqlDataReader r = q.ExecuteReader();
            while (r.Read())
            {
                MandatoryDocumentsDescription mdd = new MandatoryDocumentsDescription();

                // Only DocumentType, Max and Min are read; the other fields keep their defaults,
                // such as sorting "FileTime-ASC" and MaxFileSize 0.
                mdd.DocumentType = r["DType"].ToString();

                // A NULL column turns into an empty string, which Convert.ToInt32 rejects with a
                // FormatException.
                mdd.Max = System.Convert.ToInt32(r["Max"].ToString());
                mdd.Min = System.Convert.ToInt32(r["Min"].ToString());
                l.Add(mdd);
            }
            r.Close();
            return l;
        }

        public string toQuery(System.DateTime la, System.Guid TaskID)
        {
            // Returns SQL text with [DB_PREFIX] and [DBID] still in place; the caption text goes
            // back through toSQLCaptionID and the counts are written as quoted literals, e.g. Max
            // 3 gives '3'.
            return
            "" +
            "INSERT INTO [DB_PREFIX]MandatoryDocumentsDescription (" +
            "\"dbID\", " +
            "\"DocumentType\", " +
            "\"Max\", " +
            "\"Min\" " +
            ") " +
            "VALUES (" +
            "'[DBID]', " +
            "'" + ToSQL.toSQLCaptionID(DocumentType) + "', " +
            "'" + Max.ToString() + "', " +
            "'" + Min.ToString() + "' " +
            "); ";
        }
    }
}
