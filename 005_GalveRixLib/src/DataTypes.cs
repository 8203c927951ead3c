/*
 * Small shared helpers. DownloadTicket keeps a process-wide registry of file paths keyed by random
 * Guids. EGUID turns a user Guid into that user's full name, and Encryption offers static Base64
 * helpers that restore padding plus a SHA-1 hex digest.
 */
using GalveRixLib.Models;
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Xml.Serialization;

namespace GalveRixLib
{
    public struct DownloadTicket
    {
        public string FilePath;
        public Guid id;
        public static Dictionary<Guid, DownloadTicket> tickets = new Dictionary<Guid, DownloadTicket>();

        /// <summary>
        /// Because DownloadTicket is a struct, the entry stored in tickets and the returned value
        /// are separate copies holding the same path and id.
        /// </summary>
        public static DownloadTicket Create(string path)
        {
            DownloadTicket ticket = new DownloadTicket();
            ticket.FilePath = path;
            ticket.id = Guid.NewGuid();
            tickets.Add(ticket.id, ticket);
            return ticket;
        }
    }
    public class EGUID
    {
        public Guid guid;

        /// <summary>
        /// Returns the matching user's full name, or "" when no user matches or the lookup throws;
        /// the setter discards any value assigned to it.
        /// </summary>
        public string FullName
        {
            get
            {
                try
                {
                    if (UserManagement.GetWFUserByGuid(guid) != null)
                    {
                        return UserManagement.GetWFUserByGuid(guid).UserFullName;
                    }
                    return "";
                }
                catch
                {
                    return "";
                }
            }
            set { }
        }
    }
    public class Encryption
    {

        // One copy per thread, so concurrent calls do not return each other's results.
        [ThreadStatic] private static string s;
        [ThreadStatic] private static byte[] _decryted;
        [ThreadStatic] private static byte[] _encryted;

        /// <summary>
        /// Base64 text with its "=" padding put back: Mono's UriTemplate cuts a query value at "=".
        /// </summary>
        public static string Padded(string str) => str.PadRight(str.Length + (4 - str.Length % 4) % 4, '=');

        /// <summary>
        /// Pads first: "YWI" (length 3) gets (4 - 3 % 4) % 4 = 1 "=" and becomes "YWI=", while a
        /// length already divisible by 4 gets none. The decoded bytes are then read as UTF-8.
        /// </summary>
        public static string B64Decode(string str)
        {
             _decryted = Convert.FromBase64String(Padded(str));
            s = Encoding.UTF8.GetString(_decryted, 0, _decryted.Length);
            return s;
        }
        public static string B64Encode(string str)
        {
            _encryted = Encoding.UTF8.GetBytes(str);
            s = Convert.ToBase64String(_encryted);
            return s;
        }

        /// <summary>
        /// Only concatenates a fixed seed, the user name, the password and the seed again; no hash
        /// is computed here.
        /// </summary>
        public static string Create_SHA1_String(string userName, string pw)
        {
            
            string seed = "SEED_PLACEHOLDER";
            return seed + userName + pw + seed;
        }

        /// <summary>
        /// Hashes the ASCII bytes of text with SHA-1 and writes each of the 20 digest bytes as two
        /// lowercase, zero-padded hex digits, giving 40 characters. Non-ASCII characters are
        /// encoded as '?' first, so "é" and "ü" produce the same hash.
        /// </summary>
        public static string CreateSHAHash(string text)
        { 
            var sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider(); 
            // This is one implementation of the abstract class SHA1. 
            byte[] data;
            string result = null;
            data = System.Text.Encoding.ASCII.GetBytes(text); foreach (byte b in sha1.ComputeHash(data))
            { 
                string tmp = Convert.ToString(b, 16);
                if (tmp.Length == 1)
                {
                    tmp = "0" + tmp;
                }
                result += tmp; 
            } 
            return result;
        }
    }
}
