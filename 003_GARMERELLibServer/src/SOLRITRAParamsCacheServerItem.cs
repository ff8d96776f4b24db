/*
 * Defines the record that the parameter cache server stores under each key, carrying the parameter
 * type name, the key, the parameter instance and the time it was built, along with two small
 * structs that describe a table as a column schema plus untyped rows. The table struct creates its
 * lists lazily on the first add, so both lists stay null until something is added.
 */
using System;
using GARMEREL.Lib.Api;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Monitoring;
using GARMEREL.Lib.Monitoring.Tracklog;


namespace GARMEREL.Lib.Server
{
    //----------------------------------------------------------
    // C L A S S E S   A U X I L I A R E S
    //----------------------------------------------------------
    internal struct ParamsServerTable
    {
        /// <summary>
        /// Because ParamsServerTable is a struct, the list created here belongs to the instance the
        /// call is made on; a copy taken before the first add keeps a null list.
        /// </summary>
        public void AddColumn(ParamsServerColumn col)
        {
            if (ColumnsSchema == null) ColumnsSchema = new System.Collections.Generic.List<ParamsServerColumn>();

            ColumnsSchema.Add(col);
        }

        public void AddRow(object row)
        {
            if (Rows == null) Rows = new System.Collections.Generic.List<object>();

            Rows.Add(row);
        }

        public string TableName { get; set; }
        public System.Collections.Generic.List<ParamsServerColumn> ColumnsSchema { get; set; }

        public System.Collections.Generic.List<Object> Rows { get; set; }
    }

    internal struct ParamsServerColumn
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public bool IsPrimaryKey { get; set; }
    }

    [Serializable]
    internal class SOLRITRAParamsCacheServerItem
    {
        /// <summary>
        /// Name of the Param Type with Full Namespace
        /// </summary>
        public string FullNameType { get; set; }

        /// <summary>
        /// Unique identifier for the Param
        /// </summary>
        public string CacheKey { get; set; }

        public SOLRITRAApplicationParamsBase ApplicationParams { get; set; }
        public DateTime LastModified { get; set; }

        /// <summary>
        /// Put and PutKVS call this with the key from GetCacheKey, such as "Type-1-2" for
        /// parameters {1, 2}.
        /// </summary>
        public SOLRITRAParamsCacheServerItem(string fullNameType, string cacheKey, SOLRITRAApplicationParamsBase applicationParams)
        {
            FullNameType = fullNameType;

            CacheKey = cacheKey;

            ApplicationParams = applicationParams;

            // Local time at construction, so it records when the item was built for caching rather
            // than when the parameters changed.
            LastModified = DateTime.Now;
        }


    }
}
