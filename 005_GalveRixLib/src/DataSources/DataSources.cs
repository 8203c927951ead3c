/*
 * Declares the contract that data sources implement to answer named queries with autocomplete
 * items, plus a plain record of job query fields.
 */
using System;
using System.Collections.Generic;

namespace GalveRixLib.DataSources
{
    public interface IDataSource
    {
        List<AutoCompleteItem> Query(string queryName, string connection, Dictionary<string, string> args, Job task = null);
    }

    public struct jobQuery
    {
        public string jobCreation;
        public string metaCreation;
        public string ID;
        public DateTime lastAction;
        public bool justDelete;
    }
}
