// Stand-in for Microsoft SQL Server, which cannot be had here: a small TDS 7.4 endpoint on
// 127.0.0.1 (PRELOGIN answered without encryption, LOGIN7, SQL batches, RPC sp_executesql) that
// runs each statement on SQLite, one file per database in its data folder. It rewrites only the
// T-SQL forms that the project's SQL and cfg/workFlowDB.sql use (USE, CREATE DATABASE,
// IF [NOT] EXISTS(...) / IF object_id(...) IS NULL before a statement, SELECT TOP n, IDENTITY,
// (MAX), LIKE with [...] classes) and types the columns as SQL Server would for the schema
// (int, bit, datetime, float, nvarchar).
// Start: mono SqlServer.exe [port, 1433] [data folder, <temp>/wf-sqlserver]. The logins are read
// from logins.txt beside the program; sample.sql runs once into a new data folder.
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServerStandIn
{
    class Program
    {
        public static string DataFolder;
        public static readonly object Gate = new object();
        public static readonly Dictionary<string, string> Logins = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
            DataFolder = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "wf-sqlserver");
            string home = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string line in File.ReadAllLines(Path.Combine(home, "logins.txt")))
            {
                string[] login = line.Trim().Split(new[] { ' ' }, 2);
                if (login.Length == 2 && !line.StartsWith("#")) Logins[login[0]] = login[1];
            }
            SqliteFunction.RegisterFunction(typeof(TSqlLike));
            bool fresh = !Directory.Exists(DataFolder);
            Directory.CreateDirectory(DataFolder);
            if (fresh && File.Exists(Path.Combine(home, "sample.sql")))
            {
                var session = new Session();
                session.Use("master");
                session.Run(File.ReadAllText(Path.Combine(home, "sample.sql")), null, new TdsWriter(Stream.Null, 4096), false);
            }
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in on 127.0.0.1:" + port + ", databases in " + DataFolder);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new Connection(client).Serve()) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>An error answered to the client with SQL Server's number.</summary>
    class SqlError : Exception
    {
        public int Number;
        public SqlError(int number, string message) : base(message) { Number = number; }
    }

    /// <summary>One client connection: reads TDS messages and answers them.</summary>
    class Connection
    {
        readonly TcpClient client;
        readonly Stream stream;
        readonly Session session = new Session();
        int packetSize = 4096;
        string loginDatabase = "master";

        public Connection(TcpClient client)
        {
            this.client = client;
            stream = client.GetStream();
        }

        public void Serve()
        {
            try
            {
                while (true)
                {
                    byte[] message = ReadMessage(out byte type, out byte status);
                    if (message == null) return;
                    var w = new TdsWriter(stream, packetSize);
                    if ((status & 0x08) != 0)
                    {
                        // sp_reset_connection of a pooled connection: back to the login's database.
                        session.Use(loginDatabase);
                        w.Bytes(0xE3, 3, 0, 0x12, 0, 0);
                    }
                    bool keep = true;
                    switch (type)
                    {
                        case 0x12: PreLogin(w); break;
                        case 0x10: keep = Login(message, w); break;
                        case 0x01:
                            int headers = BitConverter.ToInt32(message, 0);
                            session.Run(Encoding.Unicode.GetString(message, headers, message.Length - headers), null, w, false);
                            break;
                        case 0x03: Rpc(new TdsReader(message), w); break;
                        case 0x06: w.Done(0xFD, 0x20, 0, 0); break;
                        default:
                            w.Error(50000, 16, "Request type " + type + " is not supported by the stand-in.");
                            w.Done(0xFD, 0x02, 0, 0);
                            break;
                    }
                    w.Flush(0x04);
                    if (!keep) return;
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            finally
            {
                session.Dispose();
                client.Close();
            }
        }

        byte[] ReadMessage(out byte type, out byte status)
        {
            var body = new MemoryStream();
            type = status = 0;
            while (true)
            {
                byte[] header = ReadExactly(8);
                if (header == null) return null;
                type = header[0];
                status |= header[1];
                byte[] data = ReadExactly(((header[2] << 8) | header[3]) - 8);
                if (data == null) return null;
                body.Write(data, 0, data.Length);
                if ((header[1] & 0x01) != 0) return body.ToArray();
            }
        }

        byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0) return null;
                read += n;
            }
            return buffer;
        }

        void PreLogin(TdsWriter w)
        {
            // VERSION 15.0.2000, ENCRYPTION 2 (not supported), INSTOPT 0, MARS 0.
            w.Bytes(0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
                15, 0, 0x07, 0xD0, 0, 0, 0x02, 0x00, 0x00);
        }

        bool Login(byte[] m, TdsWriter w)
        {
            string user = LoginText(m, 40), password = LoginText(m, 44), database = LoginText(m, 68);
            int requested = BitConverter.ToInt32(m, 8);
            if (!Program.Logins.TryGetValue(user, out string expected) || expected != password)
            {
                w.Error(18456, 14, "Login failed for user '" + user + "'.");
                w.Done(0xFD, 0x02, 0, 0);
                return false;
            }
            if (database != "") loginDatabase = database;
            if (!session.Use(loginDatabase))
            {
                w.Error(4060, 11, "Cannot open database \"" + loginDatabase + "\" requested by the login. The login failed.");
                w.Done(0xFD, 0x02, 0, 0);
                return false;
            }
            w.EnvChange(1, session.Database, "master");
            w.Bytes(0xE3, 8, 0, 7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0);
            w.EnvChange(2, "us_english", "");
            if (requested >= 512 && requested <= 32767) packetSize = requested;
            w.EnvChange(4, packetSize.ToString(), "4096");
            string name = "SQL Server stand-in";
            w.Byte(0xAD);
            w.UShort(1 + 4 + 1 + name.Length * 2 + 4);
            w.Bytes(1, 0x74, 0x00, 0x00, 0x04);
            w.BVarChar(name);
            w.Bytes(15, 0, 0x07, 0xD0);
            w.Done(0xFD, 0, 0, 0);
            return true;
        }

        /// <summary>A LOGIN7 text field by its offset/length pair; the password is unscrambled as TDS specifies.</summary>
        static string LoginText(byte[] m, int at)
        {
            int offset = BitConverter.ToUInt16(m, at), length = BitConverter.ToUInt16(m, at + 2) * 2;
            var bytes = new byte[length];
            Array.Copy(m, offset, bytes, 0, length);
            if (at == 44)
            {
                for (int i = 0; i < length; i++)
                {
                    int b = bytes[i] ^ 0xA5;
                    bytes[i] = (byte)(((b << 4) & 0xF0) | (b >> 4));
                }
            }
            return Encoding.Unicode.GetString(bytes);
        }

        void Rpc(TdsReader r, TdsWriter w)
        {
            r.Skip(BitConverter.ToInt32(r.Data, 0));
            int nameLength = r.UShort();
            string procedure = nameLength == 0xFFFF ? "#" + r.UShort() : r.Text(nameLength * 2, true);
            r.UShort();
            var values = new List<KeyValuePair<string, object>>();
            while (!r.End)
            {
                string name = r.Text(r.Byte() * 2, true);
                r.Byte();
                values.Add(new KeyValuePair<string, object>(name, r.Value()));
            }
            if (procedure != "#10" && !procedure.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                w.Error(2812, 16, "Could not find stored procedure '" + procedure + "'.");
                w.Done(0xFE, 0x02, 0, 0);
                return;
            }
            session.Run((string)values[0].Value, values.GetRange(Math.Min(2, values.Count), Math.Max(0, values.Count - 2)), w, true);
        }
    }

    /// <summary>Reads the typed parameter values of an RPC request.</summary>
    class TdsReader
    {
        public readonly byte[] Data;
        int at;
        public TdsReader(byte[] data) { Data = data; }
        public bool End => at >= Data.Length;
        public void Skip(int n) { at += n; }
        public int Byte() => Data[at++];
        public int UShort() { at += 2; return BitConverter.ToUInt16(Data, at - 2); }
        public int Int() { at += 4; return BitConverter.ToInt32(Data, at - 4); }

        public string Text(int bytes, bool unicode)
        {
            at += bytes;
            return unicode ? Encoding.Unicode.GetString(Data, at - bytes, bytes) : Encoding.GetEncoding(1252).GetString(Data, at - bytes, bytes);
        }

        byte[] Take(int n)
        {
            var b = new byte[n];
            Array.Copy(Data, at, b, 0, n);
            at += n;
            return b;
        }

        public object Value()
        {
            int type = Byte();
            switch (type)
            {
                case 0xE7: case 0xA7: case 0xEF: case 0xAF: case 0xA5: case 0xAD:
                    {
                        int max = UShort();
                        if (type != 0xA5 && type != 0xAD) Skip(5);
                        byte[] bytes;
                        if (max == 0xFFFF)
                        {
                            if (BitConverter.ToUInt64(Data, at) == ulong.MaxValue) { at += 8; return null; }
                            at += 8;
                            var plp = new MemoryStream();
                            for (int chunk = Int(); chunk != 0; chunk = Int()) plp.Write(Take(chunk), 0, chunk);
                            bytes = plp.ToArray();
                        }
                        else
                        {
                            int length = UShort();
                            if (length == 0xFFFF) return null;
                            bytes = Take(length);
                        }
                        if (type == 0xA5 || type == 0xAD) return bytes;
                        return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(bytes) : Encoding.GetEncoding(1252).GetString(bytes);
                    }
                case 0x63: case 0x23:
                    {
                        Int();
                        Skip(5);
                        int length = Int();
                        return length < 0 ? null : Text(length, type == 0x63);
                    }
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24:
                    {
                        Byte();
                        int length = Byte();
                        if (length == 0) return null;
                        byte[] v = Take(length);
                        if (type == 0x24) return new Guid(v).ToString();
                        if (type == 0x68) return (long)v[0];
                        if (type == 0x6D) return length == 4 ? BitConverter.ToSingle(v, 0) : BitConverter.ToDouble(v, 0);
                        if (type == 0x6F)
                        {
                            DateTime d = length == 4
                                ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v, 0)).AddMinutes(BitConverter.ToUInt16(v, 2))
                                : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(v, 4) * 10 / 3.0));
                            return Session.DateText(d);
                        }
                        return length == 1 ? v[0] : length == 2 ? BitConverter.ToInt16(v, 0) : length == 4 ? BitConverter.ToInt32(v, 0) : BitConverter.ToInt64(v, 0);
                    }
                case 0x6A: case 0x6C:
                    {
                        Byte(); Byte();
                        int scale = Byte(), length = Byte();
                        if (length == 0) return null;
                        bool positive = Byte() == 1;
                        byte[] magnitude = Take(length - 1);
                        decimal d = 0;
                        for (int i = magnitude.Length - 1; i >= 0; i--) d = d * 256 + magnitude[i];
                        for (int i = 0; i < scale; i++) d /= 10;
                        return (double)(positive ? d : -d);
                    }
                default:
                    throw new SqlError(8016, "Parameter type 0x" + type.ToString("X2") + " is not supported by the stand-in.");
            }
        }
    }

    /// <summary>Collects response tokens and sends them in packets of the negotiated size.</summary>
    class TdsWriter
    {
        readonly Stream stream;
        readonly MemoryStream buffer = new MemoryStream();
        public int PacketSize;

        public TdsWriter(Stream stream, int packetSize)
        {
            this.stream = stream;
            PacketSize = packetSize;
        }

        public void Byte(int b) => buffer.WriteByte((byte)b);
        public void Bytes(params int[] bytes) { foreach (int b in bytes) Byte(b); }
        public void Raw(byte[] b) => buffer.Write(b, 0, b.Length);
        public void UShort(int v) => Raw(BitConverter.GetBytes((ushort)v));
        public void Int(long v) => Raw(BitConverter.GetBytes((int)v));
        public void Long(long v) => Raw(BitConverter.GetBytes(v));
        public void BVarChar(string s) { Byte(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }
        public void UsVarChar(string s) { UShort(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }

        public void EnvChange(int type, string now, string before)
        {
            Byte(0xE3);
            UShort(3 + (now.Length + before.Length) * 2);
            Byte(type);
            BVarChar(now);
            BVarChar(before);
        }

        public void Error(int number, int severity, string message)
        {
            string server = "localhost";
            Byte(0xAA);
            UShort(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4);
            Int(number);
            Bytes(1, severity);
            UsVarChar(message);
            BVarChar(server);
            Byte(0);
            Int(1);
        }

        /// <summary>DONE (0xFD), DONEPROC (0xFE) or DONEINPROC (0xFF).</summary>
        public void Done(int token, int status, int command, long rows)
        {
            Byte(token);
            UShort(status);
            UShort(command);
            Long(rows);
        }

        public void Flush(byte type)
        {
            byte[] data = buffer.ToArray();
            int room = PacketSize - 8, id = 1;
            for (int at = 0; at < data.Length || at == 0; at += room)
            {
                int length = Math.Min(room, data.Length - at);
                bool last = at + length >= data.Length;
                var packet = new byte[length + 8];
                packet[0] = type;
                packet[1] = (byte)(last ? 1 : 0);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[6] = (byte)id++;
                Array.Copy(data, at, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                if (last) break;
            }
            stream.Flush();
            buffer.SetLength(0);
        }
    }

    /// <summary>The database context of one connection and the statements run in it.</summary>
    class Session : IDisposable
    {
        SqliteConnection connection;
        public string Database = "master";

        static string FileOf(string database) => Path.Combine(Program.DataFolder, database.ToLowerInvariant() + ".db");
        public static string DateText(DateTime d) => d.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);

        public bool Use(string database)
        {
            if (!database.Equals("master", StringComparison.OrdinalIgnoreCase) && !File.Exists(FileOf(database))) return false;
            connection?.Dispose();
            connection = new SqliteConnection("Data Source=" + FileOf(database) + ";Version=3");
            connection.Open();
            Database = database;
            return true;
        }

        public void Dispose() => connection?.Dispose();

        /// <summary>Runs a batch statement by statement; the first error ends it.</summary>
        public void Run(string sql, List<KeyValuePair<string, object>> parameters, TdsWriter w, bool rpc)
        {
            lock (Program.Gate)
            {
                List<string> statements = Split(sql);
                for (int i = 0; i < statements.Count; i++)
                {
                    try
                    {
                        Execute(statements[i], parameters, w, rpc ? 0xFF : 0xFD, rpc || i < statements.Count - 1 ? 0x01 : 0);
                    }
                    catch (Exception e)
                    {
                        var error = e as SqlError;
                        w.Error(error?.Number ?? 50000, 16, error != null ? e.Message : Regex.Replace(e.Message, @"^SQLite error\s*", ""));
                        w.Done(rpc ? 0xFE : 0xFD, 0x02, 0, 0);
                        return;
                    }
                }
                if (rpc)
                {
                    w.Byte(0x79);
                    w.Int(0);
                    w.Done(0xFE, 0, 0, 0);
                }
                else if (statements.Count == 0)
                {
                    w.Done(0xFD, 0, 0, 0);
                }
            }
        }

        /// <summary>Splits at semicolons outside quotes and brackets.</summary>
        static List<string> Split(string sql)
        {
            var statements = new List<string>();
            char quote = '\0';
            int start = 0;
            for (int i = 0; i <= sql.Length; i++)
            {
                char c = i < sql.Length ? sql[i] : ';';
                if (quote != '\0') { if (c == quote) quote = '\0'; continue; }
                if (c == '\'' || c == '"') quote = c;
                else if (c == '[') quote = ']';
                else if (c == ';')
                {
                    string statement = sql.Substring(start, Math.Min(i, sql.Length) - start).Trim();
                    if (statement != "") statements.Add(statement);
                    start = i + 1;
                }
            }
            return statements;
        }

        void Execute(string s, List<KeyValuePair<string, object>> parameters, TdsWriter w, int done, int more)
        {
            const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.Singleline;
            Match m;
            if ((m = Regex.Match(s, @"^USE\s+\[?([^\]\s]+)\]?$", I)).Success)
            {
                string before = Database;
                if (!Use(m.Groups[1].Value))
                    throw new SqlError(911, "Database '" + m.Groups[1].Value + "' does not exist. Make sure that the name is entered correctly.");
                w.EnvChange(1, Database, before);
                w.Done(done, more, 0, 0);
                return;
            }
            if ((m = Regex.Match(s, @"^CREATE\s+DATABASE\s+\[?([^\]\s]+)\]?$", I)).Success)
            {
                string file = FileOf(m.Groups[1].Value);
                if (File.Exists(file))
                    throw new SqlError(1801, "Database '" + m.Groups[1].Value + "' already exists. Choose a different database name.");
                using (var created = new SqliteConnection("Data Source=" + file + ";Version=3")) created.Open();
                w.Done(done, more, 0, 0);
                return;
            }
            bool? condition = null;
            if ((m = Regex.Match(s, @"^IF\s+(NOT\s+)?EXISTS\s*\(", I)).Success)
            {
                int depth = 1, end = m.Length;
                for (; depth > 0; end++) depth += s[end] == '(' ? 1 : s[end] == ')' ? -1 : 0;
                condition = Convert.ToInt64(Command("SELECT EXISTS(" + s.Substring(m.Length, end - 1 - m.Length) + ")", parameters).ExecuteScalar()) == 0 == m.Groups[1].Success;
                s = s.Substring(end);
            }
            else if ((m = Regex.Match(s, @"^IF\s+object_id\s*\(\s*'([^']+)'\s*(,\s*'\w+'\s*)?\)\s+IS\s+(NOT\s+)?NULL\s+", I)).Success)
            {
                var exists = Command("SELECT count(*) FROM sqlite_master WHERE type='table' AND name=@table COLLATE NOCASE", null);
                exists.Parameters.AddWithValue("@table", m.Groups[1].Value);
                condition = Convert.ToInt64(exists.ExecuteScalar()) > 0 == m.Groups[3].Success;
                s = s.Substring(m.Length);
            }
            if (condition == false)
            {
                w.Done(done, more, 0, 0);
                return;
            }
            // SELECT TOP n becomes LIMIT n; IDENTITY columns become SQLite's row ids; (MAX) is dropped.
            int top = 0;
            s = Regex.Replace(s, @"^(SELECT\s+(DISTINCT\s+)?)TOP\s*\(?\s*(\d+)\s*\)?\s+", t => { top = int.Parse(t.Groups[3].Value); return t.Groups[1].Value; }, I);
            if (top > 0) s += " LIMIT " + top;
            s = Regex.Replace(s, @"\bINT\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", "INTEGER", I);
            s = Regex.Replace(s, @"\(\s*MAX\s*\)", "", I);
            using (var command = Command(s, parameters))
            using (var reader = command.ExecuteReader())
            {
                if (reader.FieldCount == 0)
                {
                    w.Done(done, more | 0x10, 0, Math.Max(0, reader.RecordsAffected));
                    return;
                }
                var rows = new List<object[]>();
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    for (int i = 0; i < row.Length; i++)
                    {
                        try { row[i] = reader.GetValue(i); }
                        catch (FormatException) { row[i] = reader.GetString(i); }
                    }
                    rows.Add(row);
                }
                var columns = new Column[reader.FieldCount];
                for (int i = 0; i < columns.Length; i++) columns[i] = new Column(reader.GetName(i), reader.GetDataTypeName(i), rows, i);
                w.Byte(0x81);
                w.UShort(columns.Length);
                foreach (Column c in columns) c.WriteMetaData(w);
                foreach (object[] row in rows)
                {
                    w.Byte(0xD1);
                    for (int i = 0; i < columns.Length; i++) columns[i].WriteValue(w, row[i]);
                }
                w.Done(done, more | 0x10, 0xC1, rows.Count);
            }
        }

        SqliteCommand Command(string sql, List<KeyValuePair<string, object>> parameters)
        {
            var command = new SqliteCommand(sql, connection);
            if (parameters != null)
                foreach (var p in parameters)
                    if (Regex.IsMatch(sql, Regex.Escape(p.Key) + @"\b"))
                        command.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
            return command;
        }
    }

    /// <summary>A result column typed from its declared SQLite type, else from its values.</summary>
    class Column
    {
        readonly string name;
        readonly int type, size;

        public Column(string name, string declared, List<object[]> rows, int index)
        {
            this.name = name;
            string d = (declared ?? "").ToUpperInvariant();
            object sample = rows.Find(r => r[index] != null && !(r[index] is DBNull))?[index];
            if (d == "") d = sample is long || sample is int ? "INT" : sample is double ? "FLOAT" : sample is bool ? "BIT" : sample is DateTime ? "DATETIME" : "NVARCHAR";
            if (d.Contains("BIGINT")) { type = 0x26; size = 8; }
            else if (d.Contains("INT")) { type = 0x26; size = 4; }
            else if (d.Contains("BIT") || d.Contains("BOOL")) { type = 0x68; size = 1; }
            else if (d.Contains("DATE") || d.Contains("TIME")) { type = 0x6F; size = 8; }
            else if (Regex.IsMatch(d, "REAL|FLOA|DOUB|DEC|NUM|MONEY")) { type = 0x6D; size = 8; }
            else
            {
                type = 0xE7;
                size = 8000;
                foreach (object[] r in rows) if (Text(r[index])?.Length > 4000) size = 0xFFFF;
            }
        }

        public void WriteMetaData(TdsWriter w)
        {
            w.Int(0);
            w.UShort(0x0001);
            w.Byte(type);
            if (type == 0xE7) { w.UShort(size); w.Bytes(0x09, 0x04, 0xD0, 0x00, 0x34); }
            else w.Byte(size);
            w.BVarChar(name);
        }

        static string Text(object v)
        {
            if (v == null || v is DBNull) return null;
            if (v is DateTime d) return Session.DateText(d);
            if (v is bool b) return b ? "1" : "0";
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public void WriteValue(TdsWriter w, object v)
        {
            if (v is DBNull) v = null;
            if (type == 0xE7)
            {
                string s = Text(v);
                byte[] bytes = s == null ? null : Encoding.Unicode.GetBytes(s);
                if (size != 0xFFFF) { w.UShort(bytes?.Length ?? 0xFFFF); if (bytes != null) w.Raw(bytes); return; }
                if (bytes == null) { w.Long(-1); return; }
                w.Long(bytes.Length);
                if (bytes.Length > 0) { w.Int(bytes.Length); w.Raw(bytes); }
                w.Int(0);
                return;
            }
            if (v == null) { w.Byte(0); return; }
            try
            {
                w.Byte(size);
                if (type == 0x26) { long l = v is string t ? long.Parse(t, CultureInfo.InvariantCulture) : Convert.ToInt64(v); if (size == 4) w.Int(checked((int)l)); else w.Long(l); }
                else if (type == 0x68) w.Byte(v is string t ? (t == "1" || t.Equals("true", StringComparison.OrdinalIgnoreCase) ? 1 : 0) : Convert.ToInt64(v) != 0 ? 1 : 0);
                else if (type == 0x6D) w.Raw(BitConverter.GetBytes(Convert.ToDouble(v, CultureInfo.InvariantCulture)));
                else
                {
                    DateTime d = v is DateTime t ? t : DateTime.Parse(Convert.ToString(v, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                    w.Int((d.Date - new DateTime(1900, 1, 1)).Days);
                    w.Int((long)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3));
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
            {
                throw new SqlError(245, "Conversion failed when converting the value '" + v + "' of column '" + name + "'.");
            }
        }
    }

    /// <summary>T-SQL's LIKE: % and _ wildcards, [...] and [^...] classes, case-insensitive.</summary>
    [SqliteFunction(Name = "like", Arguments = 2, FuncType = FunctionType.Scalar)]
    class TSqlLike : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] == null || args[0] is DBNull || args[1] == null || args[1] is DBNull) return null;
            string pattern = Convert.ToString(args[0], CultureInfo.InvariantCulture);
            var regex = new StringBuilder("^");
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                int close = c == '[' ? pattern.IndexOf(']', i + 2) : -1;
                if (c == '%') regex.Append(".*");
                else if (c == '_') regex.Append('.');
                else if (close > 0)
                {
                    string set = pattern.Substring(i + 1, close - i - 1);
                    regex.Append(set.StartsWith("^") ? "[^" + Regex.Escape(set.Substring(1)) : "[" + Regex.Escape(set)).Append(']');
                    i = close;
                }
                else regex.Append(Regex.Escape(c.ToString()));
            }
            return Regex.IsMatch(Convert.ToString(args[1], CultureInfo.InvariantCulture), regex.Append('$').ToString(),
                RegexOptions.IgnoreCase | RegexOptions.Singleline) ? 1 : 0;
        }
    }
}
