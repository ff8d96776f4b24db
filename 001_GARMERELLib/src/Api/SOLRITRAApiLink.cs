/*
 * Holds a link description: relation, metadata and data strings, optional filter strings, a link
 * type and a label, plus an optional key-to-value mapper. The three constructors differ only in
 * which filter strings they set. Each passes its mapper pairs through AddMap in the order given.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Specialized;

namespace GARMEREL.Lib.Api
{
    public class SOLRITRAApiLink
    {
        public string Relation { get; set; }
        public string ApiMetaData { get; set; }
        public string ApiData { get; set; }
        public string ApiDataFilter { get; set; }
        public string ApiMetaDataFilter { get; set; }
        /// <summary>
        /// StringEnumConverter writes the enum member's name instead of its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public LinkType Type { get; set; }
        public string Label { get; set; }
        private ListDictionary _mapper;
        /// <summary>
        /// Returns null while the mapper is missing or empty: _mapper?.Count is null when unset and
        /// null &gt; 0 is false, so an unused mapper reads as null rather than as an empty
        /// dictionary.
        /// </summary>
        public ListDictionary Mapper => _mapper?.Count > 0 ? _mapper : null;

        public SOLRITRAApiLink()
        {
            
        }

        public SOLRITRAApiLink(string relation, string apiMetaData, string apiData, LinkType type, string label, params (string key, string value)[] mapperItems)
        {
            Relation = relation;
            ApiMetaData = apiMetaData;
            ApiData = apiData;
            Type = type;
            Label = label;
            // When no pairs are passed, params yields an empty array, the loop does nothing and
            // Mapper stays null.
            foreach (var i in mapperItems)
            {
                AddMap(i.key, i.value);
            }
        }

        public SOLRITRAApiLink(string relation, string apiMetaData, string apiData, string apiDataFilter, LinkType type, string label, params (string key, string value)[] mapperItems)
        {
            Relation = relation;
            ApiMetaData = apiMetaData;
            ApiData = apiData;
            ApiDataFilter = apiDataFilter;
            Type = type;
            Label = label;
            foreach (var i in mapperItems)
            {
                AddMap(i.key, i.value);
            }
        }

        public SOLRITRAApiLink(string relation, string apiMetaData, string apiData, string apiDataFilter, string apiMetaDataFilter, LinkType type, string label, params (string key, string value)[] mapperItems)
        {
            Relation = relation;
            ApiMetaData = apiMetaData;
            ApiData = apiData;
            ApiDataFilter = apiDataFilter;
            ApiMetaDataFilter = apiMetaDataFilter;
            Type = type;
            Label = label;
            foreach (var i in mapperItems)
            {
                AddMap(i.key, i.value);
            }
        }

        public void AddMap(string key, object value)
        {
            // Created on first use, so links without mappings allocate nothing.
            if (_mapper == null) 
                _mapper = new ListDictionary();

            // ListDictionary.Add throws ArgumentException on a duplicate key and
            // ArgumentNullException on a null key, so a repeated key among the constructor pairs
            // makes construction fail.
            _mapper.Add(key, value);

        }
    }

}
