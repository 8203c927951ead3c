/*
 * Holds one autocomplete entry as a string-to-string map named sqlResult.
 */
using System.Collections.Generic;

namespace GalveRixLib
{
    public class AutoCompleteItem
    {
        public Dictionary<string, string> sqlResult = new Dictionary<string, string>();
    }
}
