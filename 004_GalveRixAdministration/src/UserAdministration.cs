/*
 * Keeps a shared in-memory list of user sessions and manages it: adding, removing and editing
 * entries, checking passwords and per-user integrity hashes, and writing the list to a users file.
 * init must run first, because every other member reads the static list it stores. remove and
 * change both end in Create_Userfile, which recomputes each user's UserHash from guid, login name,
 * password hash and level, then serializes the whole list to disk. validateUSER recomputes that
 * same hash later, so an entry edited without a later file write fails that check.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GalveRixLib;

namespace GalveRixAdministration
{
    public static class UserAdministration
    {
        
        /// <summary>
        /// Holds the caller's list reference rather than a copy, so this class and the caller work
        /// on the same list. It is null until init runs.
        /// </summary>
        private static List<UserSession> userliste;

        public static bool init(ref List<UserSession> liste)
        {
            try
            {
                userliste = liste;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static List<UserSession> getlist()
        {
            return userliste;
        }

        public static void printuser()
        {
            foreach (var user in userliste) { 
                 Console.WriteLine("Name: " + user.sAMAccountName);
                
                 Console.WriteLine("UserGUID: " + user.userGuid);
                
                 Console.WriteLine("UserFullName: "+user.UserFullName);
                
                 Console.WriteLine("UserLvl: " + user.UserLvl);
                
                 // Only fixed asterisks are printed for the password hash, while UserHash is
                 // printed unmasked.
                 Console.WriteLine("PW-Hash: ***");
                
                 Console.WriteLine("User-Hash: " + user.UserHash);
                
                 Console.WriteLine("\n\n\n");
            }
                }
        
         /// <summary>
         /// Appends without checking for duplicate guids, and neither computes UserHash nor saves.
         /// The entry gets its UserHash on the next Create_Userfile call.
         /// </summary>
         public static UserSession add(UserSession session)
         {
            userliste.Add(session);
            return session;
         }

        public static bool remove(String id)
        {
            try
            {
                // Returning right after Remove ends the loop at once, because moving on through a
                // List after changing it throws. Only the first entry whose guid string equals id
                // is removed.
                foreach (var user in userliste)
                {
                    if(user.userGuid.ToString()== id)
                    {
                        userliste.Remove(user);
                        Create_Userfile();
                        return true;
                    }
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        public static UserSession change(UserSession session, String loginName, string name, string rights, string pw, string deputy)
        {
            try
            {
                // Every entry with the session's guid is updated, not just the first. Exceptions
                // are swallowed, and the file is still written afterwards.
                foreach (var user in userliste)
                {
                  if(user.userGuid == session.userGuid)
                        {
                           
                            user.sAMAccountName = loginName;
                            
                            user.UserFullName = name;
                            
                            user.UserLvl = rights;

                            // A null or empty pw keeps the old PasswordHash. The login name is
                            // assigned above, so the new hash is built from the new login name.
                            if (pw != null && pw != "")
                            {
                                user.PasswordHash = Create_SHA1_Hash(Create_SHA1_String(user, pw));
                            
                            }

                        }
                }
            }
            catch { }
            Create_Userfile();
            return session;
        }

        private static UserSession get(Guid id)
        {
            return new UserSession();
        }
                
        /// <summary>
        /// Compares the given hash with the stored PasswordHash as exact strings, so the caller
        /// must hash the password the same way change does. An unknown id gives false.
        /// </summary>
        public static bool validatePW(Guid id, String hash)
        {

            try
            {
                foreach (var user in userliste)
                {
                    if (id.ToString() == user.userGuid.ToString())
                    {

                        Console.WriteLine("Validierung...");

                        if (user.PasswordHash == hash) return true;

                        else
                        {
                            return false;
                        }
                    }
                }

            }
            catch { return false; }

            return false;
        }

        public static bool validateUSER(Guid id)
        {
            try
            {
                foreach (var user in userliste)
                {
                    if (id.ToString() == user.userGuid.ToString())
                    {
                        // Recomputes the checksum from the entry's current fields and compares it
                        // with the UserHash saved by Create_Userfile.
                        if (user.UserHash == Create_SHA1_Hash(Create_SHA1_String(id.ToString())))
                        {
                            return true;
                        }

                        else
                        {
                            return false;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        public static UserSession changeDeputy(Guid id_user, Guid id_deputy)
        {
            return new UserSession();
        }

        /// <summary>
        /// Builds the password-hash input from the session's string form, a fixed string, the login
        /// name, the password, and the fixed string again.
        /// </summary>
        public static String Create_SHA1_String(UserSession User, string pw)
        {
            String HASHCODE = "rtgt3g54658kugs6fq653wkg678ffpnd";


            return User + HASHCODE + User.sAMAccountName + pw + HASHCODE;
        }


        /// <summary>
        /// Builds the integrity-hash input from guid, login name, password hash, a fixed string and
        /// level. With no match it returns null, and if several entries match, the last one wins.
        /// </summary>
        public static String Create_SHA1_String(String ID)
        {
            String SHA1_String = null;
            String HASHCODE = "fsdgo48fn79s5zsfee3d845asj23ofj3hdiuhi34920d";
            foreach (var user in userliste)
            {

                if (ID == user.userGuid.ToString())
                {
                    SHA1_String = user.userGuid.ToString() + user.sAMAccountName.ToString() + user.PasswordHash + HASHCODE + user.UserLvl;

                }
            }
            return SHA1_String;
        }

        /// <summary>
        /// Hashes the ASCII bytes of text with SHA-1, so non-ASCII characters become '?' first.
        /// Each byte is written as two lowercase hex digits; for example, 0x0A gives "a", padded to
        /// "0a", so the result is 40 characters.
        /// </summary>
        public static String Create_SHA1_Hash(String text)
        {
            System.Security.Cryptography.SHA1CryptoServiceProvider cryptoSHA1 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
            Byte[] m_byte_code;
            String m_string_code = null;
            String m_letter_code = null;

            // Codiern der uebergebenen Zeichenkette
            m_byte_code = System.Text.Encoding.ASCII.GetBytes(text);
            foreach (Byte item in cryptoSHA1.ComputeHash(m_byte_code))
            {
                m_letter_code = Convert.ToString(item, 16);
                if (m_letter_code.Length == 1)
                {
                    m_letter_code = "0" + m_letter_code;

                }
                m_string_code += m_letter_code;
            }
            return m_string_code;
        }

        public static void Create_Userfile()
        {
            // Refreshes every UserHash first, so the saved file carries checksums that match the
            // current fields.
            foreach (var user in userliste)
            {
                user.UserHash = Create_SHA1_Hash(Create_SHA1_String(user.userGuid.ToString()));
            }



            // The path is plain concatenation, so RootFolder and userManagers must already end in
            // a separator. The file is overwritten with the whole list.
            System.IO.File.WriteAllText(Settings.settings.RootFolder + Settings.settings.userManagers + "users.usr", XSerializer.Serialize(typeof(List<UserSession>), userliste));
        }
    }
}
