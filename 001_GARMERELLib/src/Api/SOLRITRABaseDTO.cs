/*
 * Keeps a per-instance bag of extra JSON properties keyed by name, a lazily created list of API
 * links, and the dotted paths of the properties found in a request body. Adding or merging never
 * overwrites a key that is already present, while changing only touches keys that already exist.
 * PropertiesSentByTheUser stays an empty sequence until EnhanceWithRequestJson succeeds with a raw
 * body.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GARMEREL.Lib.Api
{
    public abstract class SOLRITRABaseDTO
    {
        /// <summary>
        /// The default string comparer is ordinal and case-sensitive, so "Name" and "name" are
        /// separate entries.
        /// </summary>
        private Dictionary<string, JToken> _specificPropertyList = new Dictionary<string, JToken>();
        private List<SOLRITRAApiLink> _links;

        #region Methods
        /// <summary>
        /// A duplicate key is ignored silently and the first value stays.
        /// </summary>
        public void AddNewProperty(string key, JToken value)
        {
            if (!this._specificPropertyList.ContainsKey(key))
                this._specificPropertyList.Add(key, value);
        }

        public void RemoveAdditionalProperty(string key)
        {
            if (this._specificPropertyList.ContainsKey(key))
                this._specificPropertyList.Remove(key);
        }

        /// <summary>
        /// Unknown keys are not added, so this does nothing for them.
        /// </summary>
        public void ChangeAdditionalPropertyValue(string key, JToken value)
        {
            if (this._specificPropertyList.ContainsKey(key))
                this._specificPropertyList[key] = value;
        }

        /// <summary>
        /// Returns the backing dictionary itself, so caller edits change this object's properties.
        /// </summary>
        public Dictionary<string, JToken> GetAllAdditionalProperties()
        {
            return this._specificPropertyList;
        }

        public KeyValuePair<string, JToken> GetAdditionalProperty(string key)
        {
            // When no key matches, Find returns the default pair, whose Key and Value are both
            // null.
            return _specificPropertyList.ToList().Find(p => p.Key == key);
        }

        public List<KeyValuePair<string, JToken>> GetAdditionalProperties(System.Predicate<KeyValuePair<string, JToken>> predicate)
        {
            return _specificPropertyList.ToList().FindAll(predicate);
        }

        /// <summary>
        /// Existing entries keep their values: merging {a:2, b:3} into {a:1} gives {a:1, b:3}.
        /// </summary>
        public void MergeWithAdditionalPropertiesList(Dictionary<string, JToken> list)
        {
            list.ToList().ForEach(x =>
            {
                if (!this._specificPropertyList.ContainsKey(x.Key))
                    this._specificPropertyList.Add(x.Key, x.Value);
            });
        }

        public void ClearAdditionalPropertiesList()
        {
            this._specificPropertyList.Clear();
        }

        public bool ContainsAdditionalProperty(string key)
        {
            return this._specificPropertyList.ContainsKey(key);
        }

        public object CustomData { get; set; } = null;

        [JsonIgnore]
        public IEnumerable<string> PropertiesSentByTheUser { get; set; } = Enumerable.Empty<string>();

        /// <summary>
        /// If the body is not valid JSON, or is not a JSON object (the cast gives null and the walk
        /// throws), the exception is swallowed and PropertiesSentByTheUser keeps its previous
        /// value.
        /// </summary>
        public void EnhanceWithRequestJson(string bodyString)
        {
            try
            {
                var jsonRequestPayload = JsonConvert.DeserializeObject(bodyString) as JObject;
                this.PropertiesSentByTheUser = this.GetRequestDtoPropertiesPaths(jsonRequestPayload);
            }
            catch { }
        }

        /// <summary>
        /// Walks nested objects depth first; arrays and scalars count as leaves, and an empty
        /// object is kept as its own key. {"a":{"b":1,"c":{}},"d":[1]} gives "a.b", "a.c", "d".
        /// </summary>
        private IEnumerable<string> GetRequestDtoPropertiesPaths(JObject obj)
        {
            List<string> lst = new List<string>();

            foreach (KeyValuePair<string, JToken> pair in obj)
            {
                if (pair.Value is JObject)
                {
                    List<string> inner = this.GetRequestDtoPropertiesPaths(pair.Value as JObject).ToList();
                    if (inner.Count == 0)
                        lst.Add(pair.Key);
                    else
                        lst.AddRange(inner.Select(p => pair.Key + "." + p));
                }
                else
                    lst.Add(pair.Key);
            }

            return lst;
        }

        /// <summary>
        /// Each key replaces the previous result, so only the last key's path remains:
        /// {"x":1,"y":{"z":2}} gives "y.z".
        /// </summary>
        private string GetPropsName(JObject obj)
        {
            string resultProps = string.Empty;

            foreach (KeyValuePair<string, JToken> pair in obj)
            {
                if (pair.Value is JObject)
                {
                    resultProps = string.Join(".", pair.Key, this.GetPropsName(pair.Value as JObject));
                }
                else
                    resultProps = pair.Key;
            }

            return resultProps;
        }
        #endregion

        [Browsable(false)]
        public IReadOnlyList<SOLRITRAApiLink> Links => this._links?.Count > 0 ? this._links : null;

        public void AddLink(SOLRITRAApiLink link)
        {
            if (this._links == null)
                this._links = new List<SOLRITRAApiLink>();
            this._links.Add(link);
        }
        public void AddLink(string relation, string apiMetaData, string apiData, LinkType type, string label, params (string key, string mapper)[] mapperItems)
        {
            AddLink(new SOLRITRAApiLink(relation, apiMetaData, apiData, type, label, mapperItems));
        }
        public void AddLink(string relation, string apiMetaData, string apiData, string apiDataFilter, LinkType type, string label, params (string key, string mapper)[] mapperItems)
        {
            AddLink(new SOLRITRAApiLink(relation, apiMetaData, apiData, apiDataFilter, type, label, mapperItems));
        }
    }
}
