/*
 * Holds a named value with its reflected property metadata and a module label, marked for
 * serialization, as a plain data carrier with no behavior.
 */
using System;
using System.Linq.Dynamic.Core;
using System.Reflection;
using System.Runtime.Serialization;
using System.Web;

namespace GARMEREL.Lib
{
    [Serializable]
    public class ContextPropsDto
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public System.Reflection.PropertyInfo Info { get; set; }

        [DataMember]
        public Object Value { get; set; }

        [DataMember]
        public string Module { get; set; }
    }
}
