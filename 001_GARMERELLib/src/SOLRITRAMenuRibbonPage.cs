using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Init.MenuRibbonPage - Contains a ribbon page which has several group with itens
    /// </summary>
    /// <remarks>Contains a ribbon page which has several group with itens</remarks>
    [Serializable()]
    [DataContract]
    public class SOLRITRAMenuRibbonPage : SOLRITRAMenuBase
    {
        /// <summary>
        /// References the collection of menu itens.
        /// </summary>
        /// <remarks>References a collection of itens</remarks>
        [DataMember()]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SOLRITRAMenuRibbonPageGroupCollection Groups
        {
            get
            {
                if (_groups == null)
                    _groups = new SOLRITRAMenuRibbonPageGroupCollection(this, "Groups");
                return _groups;
            }
            private set { _groups = value; }
        }
        private SOLRITRAMenuRibbonPageGroupCollection _groups = null;
    }
}
