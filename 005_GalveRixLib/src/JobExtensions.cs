/*
 * Models the documents attached to a job and the folders that hold them. DocumentInfo is loaded
 * from the SQL Files table joined with Captions, turned back into INSERT statement text, and
 * copied field by field. DocumentFolder groups documents together with their upload limits, and
 * EString wraps a single string in an object.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace GalveRixLib
{
    public class EString
    {
        public EString(string s)
        {
            this.str = s;
        }

        public EString()
        {
            this.str = "";
        }

        public string str;
    }

    public class DocumentInfo
    {
        public Guid FileID = Guid.Empty;
        public Guid FileOwner = Guid.Empty;
        public DateTime FileTime;
        /// <summary>
        /// FileEditTime, isDeletable and isOnFileSystem are excluded from XML serialization, and
        /// FromSQL and toQuery neither read nor write them.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public DateTime FileEditTime;
        public int FileSize = 0;
        public string FileName = "";
        /// <summary>
        /// FileType, UserCanChangeType and UserCanAnnotate are serialized to XML but not touched by
        /// FromSQL or toQuery, so they keep their defaults after a SQL load.
        /// </summary>
        public string FileType = "";
        public string DocumentURL = "";
        public string DocumentType = "";
        public bool UserCanChangeType = false;
        public bool ForceOpen = false;
        public bool UserCanAnnotate = false;
        [System.Xml.Serialization.XmlIgnore]
        public bool isDeletable;
        [System.Xml.Serialization.XmlIgnore]
        public bool isOnFileSystem;

        /// <summary>
        /// Needs an open connection. Reads every file row with the given dbID, ordered by
        /// DocumentType id descending, and replaces the type id with its caption text; the inner
        /// join drops rows that have no matching caption.
        /// </summary>
        public static List<DocumentInfo> FromSQL(SqlConnection sql, int dbID)
        {
            List<DocumentInfo> list = new List<DocumentInfo>();
            // The bracketed DB_NAME and DB_PREFIX markers are passed through
            // SystemDataSource.ReplaceVars before the command runs.
            SqlCommand cmd = new SqlCommand(GalveRixLib.DataSources.SystemDataSource.ReplaceVars(""
        + "Use [DB_NAME]; "
      + "SELECT fls.*, "
      + "cp.Caption AS DType "
      + "FROM [DB_PREFIX]Files AS fls "
      + "INNER JOIN [DB_PREFIX]Captions AS cp ON fls.DocumentType=cp.dbID  "
      + "WHERE fls.dbID='" + dbID + "' ORDER BY fls.DocumentType DESC ;"), sql);
            SqlDataReader r = cmd.ExecuteReader();
            while (r.Read())
            {
                DocumentInfo doc = new DocumentInfo();
                doc.FileID = Guid.Parse(r["FileID"].ToString());
                doc.FileOwner = Guid.Parse(r["FileOwner"].ToString());
                doc.DocumentType = r["DType"].ToString();
                doc.DocumentURL = r["DocumentURL"].ToString();
                doc.FileName = r["FileName"].ToString();
                // A NULL FileTime yields a null DateTime?, and the cast to DateTime then throws
                // InvalidOperationException.
                doc.FileTime = (DateTime)(r["FileTime"] as DateTime?);
                doc.FileSize = Parse.Int(r["FileSize"].ToString());
                // bool.Parse accepts "True" and "False" in any case, which is how a SQL bit value
                // prints through ToString.
                doc.ForceOpen = bool.Parse(r["ForceOpen"].ToString());
                list.Add(doc);

            }
            r.Close();
            return list;
        }

        /// <summary>
        /// Erstellt den Informationsblock für einen SQL Insert
        /// </summary>
        /// <param name="la">Zeitpunkt der Änderung</param>
        /// <param name="TaskID">ID des Dokuments</param>
        /// <returns>Query String für einen TransactionCluster</returns>
        public string toQuery(DateTime la, Guid TaskID)
        {
            // Leaves '[DBID]' as a literal marker for the caller to substitute. The DocumentType
            // caption text is mapped back to its caption id, the reverse of the join in FromSQL.
            string data = "" +
                "INSERT INTO [DB_PREFIX]Files (" +
                    "\"dbID\", " +
                    "\"FileID\", " +
                    "\"FileOwner\", " +
                    "\"FileTime\", " +
                    "\"FileSize\", " +
                    "\"FileName\", " +
                    "\"DocumentURL\", " +
                    "\"DocumentType\", " +
                    "\"ForceOpen\" " +
                ") " +
                "VALUES (" +
                    "'[DBID]', " +
                    "'" + FileID.ToString() + "', " +
                    "'" + FileOwner.ToString() + "', " +
                    "'" + GalveRixLib.ToSQL.toSQL(FileTime) + "', " +
                    "'" + FileSize.ToString() + "', " +
                    "'" + GalveRixLib.ToSQL.toSQL(FileName) + "', " +
                    "'" + GalveRixLib.ToSQL.toSQL(DocumentURL) + "', " +
                    "'" + GalveRixLib.ToSQL.toSQLCaptionID(DocumentType).ToString() + "', " +
                    "'" + GalveRixLib.ToSQL.toSQL(ForceOpen) + "' " +
                "); ";

            return data;
        }
        public DocumentInfo()
        {
        }
        /// <summary>
        /// Each constructor that takes a name gives the document a new random FileID; the
        /// parameterless one keeps Guid.Empty.
        /// </summary>
        public DocumentInfo(string FileName)
        {
            this.FileID = Guid.NewGuid();
            this.FileName = FileName;
            this.ForceOpen = false;
            this.DocumentURL = "";
        }
        /// <summary>
        /// Mit der Option ob das Dokument zur Erledigung geöffnet werden muss
        /// </summary>
        /// <param name="FileName">Dateiname</param>
        /// <param name="forecOpen">Erzwingt wir eine anzeige nach Ausführung einer Aktion</param>
        public DocumentInfo(string FileName, bool forecOpen)
        {
            this.FileID = Guid.NewGuid();
            this.FileName = FileName;
            this.ForceOpen = forecOpen;
            this.DocumentURL = "";
        }
        public DocumentInfo(string FileName, bool forecOpen, string URL)
        {
            this.FileID = Guid.NewGuid();
            this.FileName = FileName;
            this.ForceOpen = forecOpen;
            this.DocumentURL = URL;
        }

        /// <summary>
        /// Copies every field except FileEditTime, which keeps its default value.
        /// </summary>
        public DocumentInfo(DocumentInfo document)
        {
            this.FileID= document.FileID;
            this.FileOwner= document.FileOwner;
            this.FileTime= document.FileTime;
            this.FileSize= document.FileSize;
            this.FileName= document.FileName;
            this.FileType= document.FileType;
            this.DocumentURL= document.DocumentURL;
            this.DocumentType= document.DocumentType;
            this.UserCanChangeType= document.UserCanChangeType;
            this.ForceOpen= document.ForceOpen;
            this.UserCanAnnotate= document.UserCanAnnotate;
            this.isDeletable= document.isDeletable;
            this.isOnFileSystem= document.isOnFileSystem;
        }

        /// <summary>
        /// Each element is a new DocumentInfo, so changing a copy's fields leaves the documents in
        /// the source list unchanged.
        /// </summary>
        public static List<DocumentInfo> Copy(List<DocumentInfo> source)
        {
            List<DocumentInfo> docs = new List<DocumentInfo>();
            foreach(var doc in source)
            {
                docs.Add(new DocumentInfo(doc));
            }
            return docs;
        }
    }

    public class DocumentFolder
    {
        public DocumentFolder()
        {
            Docs = new List<DocumentInfo>();
        }

        /// <summary>
        /// Passing no allowedFileTypes sets AllowedFileTypes to null, replacing the empty list from
        /// the field initializer; the parameterless constructor keeps that empty list.
        /// </summary>
        public DocumentFolder(int min, int max, bool canUpload, bool CanAnnotate = false, int maxFileSize =0, List<EString> allowedFileTypes =null,string Sorting= "FileTime-ASC")
        {
                sorting = Sorting;
                UserCanAnnotate = CanAnnotate;
                this.Min = min;
                this.Max = max;
                this.CanUpload = canUpload;
                this.AllowedFileTypes = allowedFileTypes;
                this.MaxFileSize = maxFileSize;
                Docs = new List<DocumentInfo>();
        }

        public string sorting = "FileTime-ASC";
        public bool UserCanAnnotate = false;
        public int Min;
        public int Max;
        public bool CanUpload;
        public List<EString> AllowedFileTypes = new List<EString>();
        public List<DocumentInfo> Docs = new List<DocumentInfo>();
        /// <summary>
        /// Neither constructor sets MissingDocuments, so it stays 0 unless assigned.
        /// </summary>
        public int MissingDocuments;
        public int MaxFileSize;

    }
}
