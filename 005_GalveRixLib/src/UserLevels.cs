using System.Collections.Generic;

namespace GalveRixLib
{
    /// <summary>
    /// A named user level with a system level and task filters; levels is a shared static list of
    /// all levels.
    /// </summary>
    public class UserLevel
    {
        public SysLevel syslvl;
        public string name = "Neues Userlevel";
        public static List<UserLevel> levels = new List<UserLevel>();
        public enum SysLevel
        {
            superuser = 0,
            superuserReadOnly = 1,
            admin = 2,
        }
        public List<TaskFilter> Filters = new List<TaskFilter>();
    }
    /// <summary>
    /// Filters tasks by one property; Contains is the only operator, and "#Value#" is the
    /// placeholder default value.
    /// </summary>
    public class TaskFilter
    {
        public string PropertyName = "Field";

        public PropertyTypes PropertyType;
        public enum Operators
        {
            Contains = 0
        }

        public Operators Operator;

        /// <summary>
        /// The names the task filters compare with; EQ is the Contains operator.
        /// </summary>
        public static class OperatorType
        {
            public const Operators EQ = Operators.Contains;
        }
        public string Value = "#Value#";
        public enum PropertyTypes
        {
            User = 0,
            Task = 1
        }
    }
}
