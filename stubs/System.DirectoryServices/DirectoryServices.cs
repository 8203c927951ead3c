// Stand-in for System.DirectoryServices: Mono's copy leaves DirectoryEntry.Guid and NativeGuid
// unimplemented, hands objectGUID back as text and takes the class from structuralObjectClass,
// which Active Directory does not send. Only the members the workflow code calls, over LDAP with
// Mono's Novell.Directory.Ldap. A path without a server ("LDAP://CN=...", "LDAP://<GUID=...>")
// goes to the domain controller of this machine: LDAP_SERVER (host:port), else 127.0.0.1:3890.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using Novell.Directory.Ldap;

namespace System.DirectoryServices
{
    public enum SearchScope { Base = 0, OneLevel = 1, Subtree = 2 }

    public class DirectoryEntry : IDisposable
    {
        PropertyCollection properties;
        string entryDn;

        public DirectoryEntry() : this("") { }
        public DirectoryEntry(string path) : this(path, null, null) { }
        public DirectoryEntry(string path, string username, string password)
        {
            Path = path;
            Username = username;
            Password = password;
        }

        public string Path { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        string Rest => Regex.Replace(Path ?? "", "^LDAP://", "", RegexOptions.IgnoreCase);

        /// <summary>The path names its server ("LDAP://host:port/DN"), not only a DN or &lt;GUID=...&gt;.</summary>
        bool HasServer
        {
            get
            {
                string first = Rest.Split('/')[0];
                return first != "" && !first.Contains("=") && !first.StartsWith("<");
            }
        }

        internal string Server => HasServer ? Rest.Split('/')[0] : Environment.GetEnvironmentVariable("LDAP_SERVER") ?? "127.0.0.1:3890";

        internal string Dn => !HasServer ? Rest : Rest.Contains("/") ? Rest.Substring(Rest.IndexOf('/') + 1) : "";

        /// <summary>The path of another entry on this entry's server.</summary>
        internal string PathOf(string dn) => HasServer ? "LDAP://" + Server + "/" + dn : "LDAP://" + dn;

        /// <summary>
        /// One connection per server for the whole process, bound anew with this entry's
        /// credentials for each operation: closing a connection under Mono lets Novell's reader
        /// thread end the process, so none is ever closed.
        /// </summary>
        static readonly Dictionary<string, LdapConnection> Connections = new Dictionary<string, LdapConnection>();

        internal List<LdapEntry> Search(string dn, int scope, string filter)
        {
            LdapConnection conn;
            lock (Connections)
            {
                if (!Connections.TryGetValue(Server, out conn) || !conn.Connected)
                {
                    string[] hostPort = Server.Split(':');
                    conn = new LdapConnection();
                    conn.Connect(hostPort[0], hostPort.Length > 1 ? int.Parse(hostPort[1]) : 389);
                    Connections[Server] = conn;
                }
            }
            lock (conn)
            {
                try
                {
                    conn.Bind(3, Username ?? "", Password ?? "");
                }
                catch (LdapException e)
                {
                    throw new DirectoryServicesCOMException(e.Message);
                }
                var found = new List<LdapEntry>();
                LdapSearchResults results = conn.Search(dn, scope, filter, null, false);
                while (results.hasMore())
                    found.Add(results.next());
                return found;
            }
        }

        internal static DirectoryEntry FromResult(DirectoryEntry origin, LdapEntry found)
        {
            var entry = new DirectoryEntry(origin.PathOf(found.DN), origin.Username, origin.Password);
            entry.entryDn = found.DN;
            entry.properties = new PropertyCollection(found);
            return entry;
        }

        public PropertyCollection Properties
        {
            get
            {
                if (properties == null) RefreshCache(null);
                return properties;
            }
        }

        public void RefreshCache(string[] propertyNames)
        {
            LdapEntry found = Search(Dn, LdapConnection.SCOPE_BASE, "(objectClass=*)")[0];
            entryDn = found.DN;
            properties = new PropertyCollection(found);
        }

        /// <summary>The first RDN of the entry, as "CN=name".</summary>
        public string Name
        {
            get
            {
                if (entryDn == null) RefreshCache(null);
                return Regex.Split(entryDn, @"(?<!\\),")[0];
            }
        }

        public string SchemaClassName => Properties["objectClass"].Count > 0 ? Properties["objectClass"][Properties["objectClass"].Count - 1].ToString() : "";

        public Guid Guid => new Guid((byte[])Properties["objectGUID"].Value);

        public string NativeGuid => string.Concat(((byte[])Properties["objectGUID"].Value).Select(b => b.ToString("x2")));

        /// <summary>
        /// The DN that children and searches start at: a path without a DN stands for the
        /// directory's root, as a bind to it does; the root DSE is never its own child.
        /// </summary>
        internal string BaseDn => Dn != "" ? Dn : Search("", LdapConnection.SCOPE_BASE, "(objectClass=*)")[0].getAttribute("defaultNamingContext").StringValue;

        public IEnumerable Children => Search(BaseDn, LdapConnection.SCOPE_ONE, "(objectClass=*)").Select(found => FromResult(this, found)).ToList();

        public void Close() { }

        public void Dispose() { }
    }

    /// <summary>The attributes of an entry by name, in any case; objectGUID and objectSid as bytes.</summary>
    public class PropertyCollection
    {
        readonly Dictionary<string, PropertyValueCollection> values = new Dictionary<string, PropertyValueCollection>(StringComparer.OrdinalIgnoreCase);

        internal PropertyCollection(LdapEntry found)
        {
            foreach (LdapAttribute attribute in found.getAttributeSet())
            {
                var list = new PropertyValueCollection();
                if (attribute.Name.Equals("objectGUID", StringComparison.OrdinalIgnoreCase) || attribute.Name.Equals("objectSid", StringComparison.OrdinalIgnoreCase))
                    list.AddRange(attribute.ByteValueArray.Select(b => (object)Array.ConvertAll(b, x => (byte)x)));
                else
                    list.AddRange(attribute.StringValueArray);
                values[attribute.Name] = list;
            }
        }

        public PropertyValueCollection this[string name] => values.TryGetValue(name, out var list) ? list : new PropertyValueCollection();

        public ICollection PropertyNames => values.Keys;
    }

    public class PropertyValueCollection : CollectionBase
    {
        public object this[int index] => InnerList[index];

        internal void AddRange(IEnumerable<object> items)
        {
            foreach (object item in items) InnerList.Add(item);
        }

        /// <summary>Null for no value, the value for one, an object array for several.</summary>
        public object Value => Count == 0 ? null : Count == 1 ? InnerList[0] : InnerList.ToArray();
    }

    public class DirectorySearcher : IDisposable
    {
        readonly DirectoryEntry root;

        public DirectorySearcher(DirectoryEntry searchRoot) : this(searchRoot, null) { }
        public DirectorySearcher(DirectoryEntry searchRoot, string filter)
        {
            root = searchRoot;
            Filter = filter;
        }

        public string Filter { get; set; }
        public int PageSize { get; set; }
        public int SizeLimit { get; set; }
        public SearchScope SearchScope { get; set; } = SearchScope.Subtree;
        public StringCollection PropertiesToLoad { get; } = new StringCollection();

        public SearchResultCollection FindAll()
        {
            // Active Directory takes blanks between the parts of a filter; the LDAP syntax does not.
            string filter = Regex.Replace(string.IsNullOrEmpty(Filter) ? "(objectClass=*)" : Filter, @"\)\s+\(", ")(");
            var found = new SearchResultCollection();
            foreach (LdapEntry entry in root.Search(root.BaseDn, (int)SearchScope, filter))
                found.Add(new SearchResult(DirectoryEntry.FromResult(root, entry)));
            return found;
        }

        public SearchResult FindOne() => FindAll().Cast<SearchResult>().FirstOrDefault();

        public void Dispose() { }
    }

    /// <summary>What the directory refused, such as a bind with wrong credentials.</summary>
    public class DirectoryServicesCOMException : Exception
    {
        public DirectoryServicesCOMException(string message) : base(message) { }
    }

    public class SearchResultCollection : ReadOnlyCollectionBase
    {
        internal void Add(SearchResult result) => InnerList.Add(result);
    }

    public class SearchResult
    {
        readonly DirectoryEntry entry;

        internal SearchResult(DirectoryEntry found) { entry = found; }

        public string Path => entry.Path;
        public PropertyCollection Properties => entry.Properties;
        public DirectoryEntry GetDirectoryEntry() => entry;
    }
}
