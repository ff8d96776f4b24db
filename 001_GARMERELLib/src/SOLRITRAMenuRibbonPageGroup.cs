using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Init.MenuRibbonPageGroup - Contains a ribbon page group with several itens
    /// </summary>
    /// <remarks>Contains a ribbon page group with several itens</remarks>
    [Serializable()]
    [DataContract]
    public class SOLRITRAMenuRibbonPageGroup : SOLRITRAMenuBase
    {
        /// <summary>
        /// References the collection of menu itens.
        /// </summary>
        /// <remarks>References a collection of itens</remarks>
        [DataMember()]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SOLRITRAMenuItemCollection Items
        {
            get
            {
                if (_items == null)
                    _items = new SOLRITRAMenuItemCollection(this, "Items");
                return _items;
            }
            private set { _items = value; }
        }
        private SOLRITRAMenuItemCollection _items = null;
    }
}
