using System;
using System.Data;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
    public class DataColumnDefault
    {
        [DataMember]
        public object DefaultValue;

        [DataMember]
        public bool AllowDBNull;

        /// <summary>
        /// Construct default values of a dataColumn.
        /// </summary>
        /// <param name="dc">DataColumn instance to get properties</param>
        public DataColumnDefault(DataColumn dc)
        {
            DefaultValue = dc.DefaultValue;
            AllowDBNull = dc.AllowDBNull;
        }
    }
}
