/*
 * Reads users and groups from Entra ID through Microsoft Graph and turns them into
 * LDAP.UserSession and EntraGroups objects. Every query builds a fresh Graph client with
 * BuildServiceClient. That method first runs ReadParameter, which decrypts the stored client
 * secret and loads the tenant and client IDs into static fields; when any of the three is empty,
 * it logs an error and returns null, and callers pass that null on. AllPages follows next links so
 * that results cover every page. SyncEntraUsers merges users found through group mappings into one
 * session per Guid, while the template methods convert mappings between stored XML and JSON.
 */
using Azure.Identity;
using GalveRixLib.Models;
using LDAP;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace GalveRixLib
{
    public class EntraIDHandler
    {
        /// <summary>
        /// Its UTF-8 bytes become the AES key in both EncryptSecret and DecryptSecret, so it must
        /// encode to 16, 24 or 32 bytes and must stay unchanged, or stored secrets can no longer be
        /// decrypted.
        /// </summary>
        private static readonly string Key = "REPLACE_WITH_32_CHAR_SECRET_KEY!";
        /// <summary>
        /// These are shared static state, overwritten by ReadParameter each time a client is built,
        /// so changed settings take effect on the next query.
        /// </summary>
        private static string ClientID = "";
        private static string TenantID = "";
        private static string Secret = "";

        private static GraphServiceClient BuildServiceClient() {
            ReadParameter();
            // All three values must be non-empty; ReadParameter runs first, so a secret that
            // decrypts to an empty string also ends up here.
            if (ClientID != "" && TenantID != "" && Secret != "") {
                var authority = new Uri(Settings.settings.EntraAuthorityHost);
                var options = new ClientSecretCredentialOptions {
                    AuthorityHost = authority,
                    // Instance discovery knows only Microsoft's own authorities.
                    DisableInstanceDiscovery = authority != AzureAuthorityHosts.AzurePublicCloud,
                };
                var credential = new ClientSecretCredential(TenantID, ClientID, Secret, options);
                // The SDK's default handler on .NET Framework is WinHTTP, which Mono lacks.
                return new GraphServiceClient(GraphClientFactory.Create(finalHandler: new System.Net.Http.HttpClientHandler()),
                    new Microsoft.Graph.Authentication.AzureIdentityAuthenticationProvider(credential, new[] { new Uri(Settings.settings.GraphBaseUrl).Host }, null, true),
                    Settings.settings.GraphBaseUrl);
            }
            // Callers check for this null and return null themselves.
            Log("Error while trying to establish Entra ID connection, please check your parameters!");
            return null;
        }

        /// <summary>
        /// The items of a Graph result together with those of the further pages its next link leads to.
        /// </summary>
        private async static Task<List<T>> AllPages<T, TPage>(GraphServiceClient graphService, TPage page)
            where TPage : Microsoft.Kiota.Abstractions.Serialization.IParsable, Microsoft.Kiota.Abstractions.Serialization.IAdditionalDataHolder, new() {
            List<T> items = new List<T>();
            // The callback returns true so iteration never stops early; items are appended in the
            // order the pages arrive.
            await PageIterator<T, TPage>.CreatePageIterator(graphService, page, item => { items.Add(item); return true; }).IterateAsync();
            return items;
        }

        public async static Task<Dictionary<Guid, UserSession>> GetAllEntraUsers() {
            var graphService = BuildServiceClient();
            if (graphService == null) {
                return null;
            }
            Dictionary<Guid, UserSession> entraUsers = new Dictionary<Guid, UserSession>();
            var users = await graphService.Users.GetAsync(requestConfiguration => { requestConfiguration.QueryParameters.Select = new string[] { "displayName", "accountEnabled", "memberOf", "id", "mail", "userPrincipalName" }; });
            foreach (var l in await AllPages<User, UserCollectionResponse>(graphService, users)) {
                // Disabled accounts are skipped; each enabled user costs one extra MemberOf
                // request.
                if ((bool)l.AccountEnabled) {
                    // The user principal name fills the sAMAccountName field.
                    UserSession currentUser = new UserSession{userGuid = Guid.Parse(l.Id),  sAMAccountName = l.UserPrincipalName, Mail = l.Mail, UserFullName = l.DisplayName };
                    var memberOfUsers = await graphService.Users[l.Id.ToString()].MemberOf.GetAsync();
                    // DirectoryObject itself has no DisplayName, so dynamic binds the property at
                    // runtime on each member's concrete type.
                    foreach (dynamic member in await AllPages<DirectoryObject, DirectoryObjectCollectionResponse>(graphService, memberOfUsers)) {
                        currentUser.Groups.Add(member.DisplayName);
                    }
                    entraUsers.Add(currentUser.userGuid, currentUser);
                }
            }
            return entraUsers;
        }

        public async static Task<List<EntraGroups>> GetAllEntraGroups() {
            List<EntraGroups> Groups = new List<EntraGroups>();
            var graphService = BuildServiceClient();
            if (graphService == null) {
                return null;
            }
            var groups = await graphService.Groups.GetAsync((requestConfiguration) =>
            {
                requestConfiguration.QueryParameters.Select = new string[] { "groupTypes", "displayName", "id" };
            });
            foreach (var item in await AllPages<Group, GroupCollectionResponse>(graphService, groups)) {
                EntraGroups Group = new EntraGroups { GroupName = item.DisplayName, GroupID = Guid.Parse(item.Id) };
                List<EntraUser> Users = new List<EntraUser>();
                // The GraphUser cast keeps only members of type user, so nested groups are not
                // expanded. Unlike GetAllEntraUsers, disabled users are kept here and marked
                // through Enabled.
                var groupMembers = await graphService.Groups[item.Id].Members.GraphUser.GetAsync((requestConfiguration) =>
                {
                    requestConfiguration.QueryParameters.Select = new string[] { "displayName", "accountEnabled", "id", "userPrincipalName" };
                });
                foreach (var user in await AllPages<User, UserCollectionResponse>(graphService, groupMembers)) {
                    Users.Add(new EntraUser { UserID = Guid.Parse(user.Id), SAMAccountName = user.UserPrincipalName, FullName = user.DisplayName, Enabled = (bool)user.AccountEnabled });
                }
                Group.Users = Users;
                Groups.Add(Group);
            }
            // The result is ordered by group name.
            Groups = Groups.OrderBy(x => x.GroupName).ToList();
            return Groups;
        }
        /// <summary>
        /// For "person", the method returns the single user with that id; for "group", it returns
        /// the group's direct user members. Any other type is logged and yields null, which makes
        /// SyncEntraUsers abort.
        /// </summary>
        private async static Task<List<LDAP.UserSession>> SearchSpecificUser(string type, string id) {
            List<LDAP.UserSession> Users = new List<LDAP.UserSession>();
            var graphService = BuildServiceClient();
            if (graphService == null) {
                return null;
            }
            switch (type) {
                case "person":
                {
                    User user = await graphService.Users[id].GetAsync((requestConfiguration) =>
                    {
                        requestConfiguration.QueryParameters.Select = new string[] { "displayName", "id", "mail", "userPrincipalName" };
                    });
                    Users.Add(new LDAP.UserSession { userGuid = Guid.Parse(user.Id), sAMAccountName = user.UserPrincipalName, Mail = user.Mail, UserFullName = user.DisplayName });
                break;
                }
                case "group":
                {
                    var groupMembers = await graphService.Groups[id].Members.GraphUser.GetAsync((requestConfiguration) =>
                    {
                        requestConfiguration.QueryParameters.Select = new string[] { "displayName", "id", "mail", "userPrincipalName" };
                    });
                    foreach (User member in await AllPages<User, UserCollectionResponse>(graphService, groupMembers)) {
                        Users.Add(new LDAP.UserSession { userGuid = Guid.Parse(member.Id), sAMAccountName = member.UserPrincipalName, UserFullName = member.DisplayName, Mail = member.Mail });
                    }
                break;
                }
                default:
                Log("type (" + type + ") not supported, please check your Entra ID template!");
                return null;
            }
            return Users;
        }

        /// <summary>
        /// Each mapping entry is resolved one after another by blocking on .Result. A user reached
        /// through several entries keeps the first session object found, gains the group name of
        /// every mapping not marked ExcludeFromWF, and keeps whichever level GetAllUserLvl ranks
        /// highest. For example, if entry A gives level "a" and a later entry B gives "b", and "b"
        /// ranks higher, the stored session ends with "b".
        /// </summary>
        public static List<LDAP.UserSession> SyncEntraUsers(List<EntraGroupMapping> mappings) {
            Dictionary <Guid, LDAP.UserSession> Users = new Dictionary<Guid, LDAP.UserSession>();
            foreach (EntraGroupMapping mapping in mappings) {
                foreach (Entralvl entraName in mapping.EntraNamesKvp) {
                    var tasks = SearchSpecificUser(entraName.type, entraName.id);
                    var result = tasks.Result;
                    // One unsupported type or failed client discards everything gathered so far
                    // and returns null.
                    if (result == null) {
                        return null;
                    }
                    foreach (LDAP.UserSession userSession in result) {
                        string lvl = entraName.lvl;
                        userSession.UserLvl = lvl;
                        // A later hit is a new object and is only used to update the stored
                        // session, never to replace it.
                        if (!Users.ContainsKey(userSession.userGuid)) {
                            Users.Add(userSession.userGuid, userSession);
                        }
                        if (!mapping.ExcludeFromWF) {
                            Users[userSession.userGuid].GroupsH.Add(mapping.GroupName);
                        }
                        if (LDAP.UserLevel.GetAllUserLvl(Users[userSession.userGuid].UserLvl) < LDAP.UserLevel.GetAllUserLvl(lvl)) {
                            Users[userSession.userGuid].UserLvl = lvl;
                        }
                    }
                }
            }
            List <LDAP.UserSession> res = Users.Values.ToList();
            foreach (LDAP.UserSession userSession in res) {
                // The deputy is set only when GetDep returns something other than this fixed
                // sentinel Guid; otherwise deputySid is left untouched.
                Guid sid = LdapReader.GetDep(userSession.userGuid);
                if (sid != Guid.Parse("00000000-1337-0000-0000-000000000000")) {
                    userSession.deputySid = sid;
                }
            }
            // The final list is sorted by full name.
            res.Sort(new LDAP.UserCompare());
            return res;
        }
        public static string LoadEntraTemplate(string xml) { //return json
            // Converts a stored XML template into JSON through XS without changing
            // EntraGroupMapping.Mappings.
            return JsonConvert.SerializeObject((List<EntraGroupMapping>)XS.DeSerialize(typeof(List<EntraGroupMapping>), xml));
        }
        public static string SaveEntraTemplate(string json) { //return xml
            // As a side effect, this replaces the in-memory mappings before the XML for storage is
            // produced.
            EntraGroupMapping.Mappings = JsonConvert.DeserializeObject<List<EntraGroupMapping>>(json);
            return XS.Serialize(typeof(List<EntraGroupMapping>), EntraGroupMapping.Mappings);
        }

        /// <summary>
        /// Returns the Base64 form of the AES ciphertext of the secret, in the format that
        /// ReadParameter expects in Settings.settings.ClientSecret.
        /// </summary>
        public static string EncryptSecret(string secret) {
            using (Aes aesAlg = Aes.Create()) {
                aesAlg.Key = Encoding.UTF8.GetBytes(Key);
                aesAlg.IV = new byte[16];
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
                byte[] encryptedBytes;
                using (var memoryStream = new MemoryStream()) {
                    using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write)) {
                        using (var streamWriter = new StreamWriter(cryptoStream)) {
                            streamWriter.Write(secret);
                        }
                        // This must run after the writer is disposed, because disposing it flushes
                        // the crypto stream's final padded block; reading earlier would lose that
                        // block.
                        encryptedBytes = memoryStream.ToArray();
                    }
                }
                return Convert.ToBase64String(encryptedBytes);
            }
        }
        public static string DecryptSecret(string cipherText) {
            using (Aes aesAlg = Aes.Create()) {
                aesAlg.Key = Encoding.UTF8.GetBytes(Key);
                aesAlg.IV = new byte[16];
                // Input that is not valid Base64 throws here before any decryption.
                byte[] cipherBytes = Convert.FromBase64String(cipherText);
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
                using (var memoryStream = new MemoryStream(cipherBytes)) {
                    using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read)) {
                        using (var streamReader = new StreamReader(cryptoStream)) {
                            return streamReader.ReadToEnd();
                        }
                    }
                }
            }
        }

        private static void ReadParameter() {
            // The stored ClientSecret must be output of EncryptSecret; it is decrypted again on
            // every client build.
            Secret = DecryptSecret(Settings.settings.ClientSecret);
            ClientID = Settings.settings.ClientID;
            TenantID = Settings.settings.TenantID;
        }

        private static void Log(string log) {
            DateTime timestamp = DateTime.Now;
            // Each day gets its own file, and a message logged at 14:05:09 is written as
            // "[14:05:09][ERR]: message".
            string fileName = timestamp.ToString("yyyyMMdd") + "_EntraID_ERR.txt";
            string filePath = Settings.settings.cfgFolder + "\\" + fileName;
            string logMessage = "[" + timestamp.ToString("HH:mm:ss") + "][ERR]: " + log;
            // AppendAllText creates the file if it is missing and adds to it otherwise, one line
            // per call.
            File.AppendAllText(filePath, logMessage + "\n");
        }
    }
}
