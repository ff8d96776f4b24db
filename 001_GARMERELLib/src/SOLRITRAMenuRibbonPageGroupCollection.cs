using System;


namespace GARMEREL.Lib
{
    /// <summary>
    /// Init.MenuRibbonPageGroupCollection - Specialized collection store the ribbon group itens.
    /// </summary>
    /// <remarks>Defines a specialized collection store the ribbon group itens.</remarks>
    [Serializable()]
    public class SOLRITRAMenuRibbonPageGroupCollection : SOLRITRAMenuBaseCollection<SOLRITRAMenuRibbonPageGroup>
    {
        /// <summary>
        /// Constructor of the class without references
        /// </summary>
        /// <remarks>Constructor of the class to make the deserialize, because when creating the files with the object we need a class without constructor</remarks>
        protected SOLRITRAMenuRibbonPageGroupCollection() : base() { }

        /// <summary>
        /// Constructor of the class
        /// </summary>
        /// <remarks>Constructor of the class, allows create a instance with owner attributes</remarks>
        /// <param name="owner"></param>
        /// <param name="propertyName"></param>
        public SOLRITRAMenuRibbonPageGroupCollection(SOLRITRAMenuBase owner, string propertyName) :
            base(owner, propertyName)
        { }
    }
}
