/*
 * Holds one SerializeAPI flag for an element, false when the constructor argument is omitted; the
 * shown code only stores and returns it.
 */
using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    public class ParamsProcSerializeAPIAttribute : Attribute
    {
        private bool _serialzieAPI;

        public ParamsProcSerializeAPIAttribute(bool serializeAPI = false)
        {
            _serialzieAPI = serializeAPI;
        }

        [DataMember]
        public bool SerializeAPI
        {
            get
            {
                return _serialzieAPI;
            }
            set
            {
                _serialzieAPI = value;
            }
        }
    }
}
