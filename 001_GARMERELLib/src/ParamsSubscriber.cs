/*
 * Carries a single string identifier, InternalId, as a data-contract member on an ObjectItem; the
 * class is marked Obsolete, so any use of it raises a warning.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
    [Obsolete("Esta classe deve ser utilizada apenas pela equipe do RM Nucleus")]
    public class ParamsSubscriber : ObjectItem
    {
        private String _internalId;

        /// <summary>
        /// Browsable(false) and EditorBrowsable(Never) hide the property from property grids and
        /// IntelliSense, while DataMember still serializes it.
        /// </summary>
        [Column(Name = "InternalId")]
        [Browsable(false)]
        [DataMember]
        [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public string InternalId
        {
            get { return _internalId; }
            set { _internalId = value; }
        }
    }
}
