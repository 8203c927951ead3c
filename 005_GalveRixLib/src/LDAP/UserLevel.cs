using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace LDAP
{
    public class UserLevel
    {
        public string name = "Neues Userlevel";


        [XmlIgnore]
        public ObservableCollection<TaskFilter> OFilters = new ObservableCollection<TaskFilter>();
        public List<TaskFilter> Filters = new List<TaskFilter>();

        public static List<UserLevel> levels = new List<UserLevel>();

        /// <summary>
        /// Built fresh on each access: the fixed levels plus every loaded custom level under its
        /// lower-cased name, all at rank 10.
        /// </summary>
        public static Dictionary<string, int> AllUserLvl {
            get {
                Dictionary<string, int> keyValuePairs= StaticUserLVL();
                foreach (UserLevel l in levels)
                {
                    // A custom level named like a fixed one, or two custom levels whose names
                    // differ only in case, makes Add throw.
                    keyValuePairs.Add(l.name.ToLower(), 10);
                }

                return keyValuePairs;
            }
        }

        public static int GetAllUserLvl(string level)
        {
            // The lookup is case-sensitive against lower-cased names, so callers must pass lower
            // case.
            if (AllUserLvl.ContainsKey(level))
            {
                return AllUserLvl[level];
            } else
            {
                throw new Exception("cant find userlevel: " + level);
            }
        }


        private static Dictionary<string, int> StaticUserLVL()
        {
            return new Dictionary<string, int>() {
                {"admin",100 },
                {"superuser",50 },
                {"directuser",2 },
                {"user",0 },
                {"disabled",int.MaxValue  },
            };
        }

        public enum SysLevel
        {
            superuser,
            superuserReadOnly,
            admin
        }

        public SysLevel syslvl;

        /// <summary>
        /// Replaces the static levels only when the file exists; otherwise the previous levels stay.
        /// The returned list is always empty.
        /// </summary>
        public static List<UserLevel> load(string path)
        {
            

            List<UserLevel> ret = new List<UserLevel>();

            if (File.Exists(path))
            {

                string data = File.ReadAllText(path);

                levels = (List<UserLevel>)XS.DeSerialize(typeof(List<UserLevel>), data);

                foreach (UserLevel l in levels)
                {
                    // OFilters is not serialized, so it is rebuilt from Filters after reading.
                    l.OFilters.Clear();
                    foreach (TaskFilter tf in l.Filters)
                    {
                        l.OFilters.Add(tf);
                    }
                }

            }

            return ret;
        }

        public static void save(string path)
        {
            // Copies the bound OFilters back into the serialized Filters before writing, since
            // edits happen in OFilters.
            foreach (UserLevel l in levels)
            {
                l.Filters.Clear();
                foreach (TaskFilter tf in l.OFilters)
                {
                    l.Filters.Add(tf);
                }
            }

            string data = XS.Serialize(typeof(List<UserLevel>), levels);
            File.WriteAllText(path, data);
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class TaskFilter
    {
        public enum PropertyTypes
        {
            User,
            Task
        }

        public PropertyTypes PropertyType;

        public string PropertyName = "Field";


        public enum Operators
        {
            Contains
        }

        public Operators Operator;

        public string Value = "#Value#";

        public override string ToString()
        {
            return PropertyType.ToString() + "." + PropertyName + "." + Operator.ToString() + "(" + Value + ")";
        }
    }
}
