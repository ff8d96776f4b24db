/*
 * Describes a property for display and data binding: a label given directly or looked up on a
 * resources type, visibility, read-only and company-id flags, and a table and column name.
 * Description reads DisplayName, which resolves the resource label once on first read, and falls
 * back to the base description when that label is empty.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    [DataContract(Namespace = "http://www.erpvendor.example/")]
    public class ParamsProcAttribute : DescriptionAttribute
    {
        [DataMember]
        private string _resourceName;
        private string _displayName;
        private bool _visible;
        /// <summary>
        /// No constructor sets this flag; it changes only through CompanyId.
        /// </summary>
        private bool _companyId;

        [DataMember]
        public string DisplayName
        {
            get
            {
                // The lookup runs only when a resources type was given, and at most once per
                // instance; later reads return the stored _displayName.
                if (_resources != null && !_resourceLoaded)
                {
                    // Set before the lookup so that a missing or empty resource is not searched
                    // for again on every read.
                    _resourceLoaded = true;
                    // Only non-public static properties match; a public property yields null and
                    // the label stays unset.
                    PropertyInfo property = _resources.GetProperty(_resourceName, BindingFlags.NonPublic | BindingFlags.Static);
                    if (property != null)
                    {
                        string name = Convert.ToString(property.GetValue(null, null));
                        // A null or empty resource value keeps the previous _displayName, which is
                        // null under the resources constructor.
                        if (!string.IsNullOrEmpty(name)) _displayName = name;
                    }
                }
                return _displayName;
            }
            set
            {
                _displayName = value;
            }
        }

        [DataMember]
        private Type _resources = null;

        [DataMember]
        private bool _resourceLoaded = false;

        private Boolean _readOnly = false;
        private string _tableName = string.Empty;
        private string _columnName = string.Empty;

        internal ParamsProcAttribute()
        {
        }

        public ParamsProcAttribute(string displayName)
        {
            _displayName = displayName;
            // Only this constructor, the resources one and the bool ones set visibility; the
            // table/column constructor leaves it false.
            _visible = true;
        }
        public ParamsProcAttribute(Type resources, string resourceName)
        {
            _resources = resources;
            _resourceName = resourceName;
            _visible = true;
        }

        public ParamsProcAttribute(bool visible)
        {
            _displayName = string.Empty;
            _visible = visible;
        }

        /// <summary>
        /// Leaves _displayName null, so Description falls back to the base description.
        /// </summary>
        public ParamsProcAttribute(bool visible, bool readOnly)
        {
            _visible = visible;
            _readOnly = readOnly;
        }

        /// <summary>
        /// Told apart from the single-string constructor by arity; it sets no label and leaves the
        /// property hidden.
        /// </summary>
        public ParamsProcAttribute(string tableName, string columnName)
        {
            _tableName = tableName;
            _columnName = columnName;
        }

        [DataMember]
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
            }
        }

        [DataMember]
        public bool CompanyId
        {
            get
            {
                return _companyId;
            }
            set
            {
                _companyId = value;
            }
        }

        [DataMember]
        public bool ReadOnly
        {
            get
            {
                return _readOnly;
            }
            set
            {
                _readOnly = value;
            }
        }

        [DataMember]
        public override string Description
        {
            get
            {
                // Triggers the one-time resource lookup; e.g. a resources type lacking the named
                // property gives a null DisplayName, so base.Description is returned.
                string displayName = DisplayName;
                if (!string.IsNullOrEmpty(displayName))
                    return displayName;
                else
                    return base.Description;
            }
        }

        [DataMember]
        public string TableName
        {
            get
            {
                return _tableName;
            }
            set
            {
                _tableName = value;
            }
        }

        [DataMember]
        public string ColumnName
        {
            get
            {
                return _columnName;
            }
            set
            {
                _columnName = value;
            }
        }
    }
}
