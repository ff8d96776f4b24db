using System;


namespace GARMEREL.Lib
{
    /// <summary>
    /// Init.MenuRibbonPageCollection - Specialized collection store the ribbon itens.
    /// </summary>
    /// <remarks>Defines a specialized collection store the ribbon itens.</remarks>
    [Serializable()]
    public class SOLRITRAMenuRibbonPageCollection : SOLRITRAMenuBaseCollection<SOLRITRAMenuRibbonPage>
    {
        /// <summary>
        /// Constructor of the class without references
        /// </summary>
        /// <remarks>Constructor of the class to make the deserialize, because when creating the files with the object we need a class without constructor</remarks>
        protected SOLRITRAMenuRibbonPageCollection() : base() { }

        /// <summary>
        /// Constructor of the class
        /// </summary>
        /// <remarks>Constructor of the class, allows create a instance with owner attributes</remarks>
        /// <param name="owner"></param>
        /// <param name="propertyName"></param>
        public SOLRITRAMenuRibbonPageCollection(SOLRITRAMenuBase owner, string propertyName) :
            base(owner, propertyName)
        { }
    }
}
