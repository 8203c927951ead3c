/*
 * Stores column orders for the normal and the deputy view under one wfType, which defaults to
 * "Default".
 */
using System.Collections.Generic;

namespace GalveRixLib
{
    public class UserColumnOrder
    {
        public List<string> ColumnOrder = new List<string>();
        public List<string> DeputyColumnOrder = new List<string>();
        public string wfType = "Default";
    }
}
