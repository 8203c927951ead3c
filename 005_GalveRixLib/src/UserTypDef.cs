/*
 * Holds one type's map column order and column widths, keyed by TypeName.
 */
using System.Collections.Generic;

namespace GalveRixLib
{
    public class UserTypDef
    {
        public List<double> ColumnLengths = new List<double>();
        public List<string> MapColumnOrder = new List<string>();
        public string TypeName = "";
    }
}
