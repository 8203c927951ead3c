/*
 * Holds one tab's column orders and its primary and secondary sort keys and directions, with a
 * separate set for the deputy view. Sort keys default to LNG.TL values read at construction.
 */
using System.Collections.Generic;

namespace GalveRixLib
{
    public class TabSort
    {
        public string TabName = "";
        public List<UserColumnOrder> ColumnOrders = new List<UserColumnOrder>();
        public string Sort = LNG.TL["_catpion"];
        public bool SortAsc = true;
        public string SortSec = LNG.TL["_creatred"];
        public bool SortSecAsc = true;
        public string DeputySort = LNG.TL["_catpion"];
        public bool DeputySortAsc = true;
        public string DeputySortSec = LNG.TL["_creatred"];
        public bool DeputySortSecAsc = true;
    }
}
