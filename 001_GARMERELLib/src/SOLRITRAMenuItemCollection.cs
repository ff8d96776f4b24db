using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Init.MenuItemCollection - Specialized collection store the menu items.
    /// </summary>
    /// <remarks>Defines a specialized collection store the menu items.</remarks>
    [Serializable()]
    public class SOLRITRAMenuItemCollection : SOLRITRAMenuBaseCollection<SOLRITRAMenuItem>
    {
        /// <summary>
        /// Constructor of the class without references
        /// </summary>
        /// <remarks>Constructor of the class to make the deserialize, because when creating the files with the object we need a class without constructor</remarks>
        protected SOLRITRAMenuItemCollection() : base() { }

        /// <summary>
        /// Constructor of the class
        /// </summary>
        /// <remarks>Constructor of the class, allows create a instance with owner attributes</remarks>
        /// <param name="owner"></param>
        /// <param name="propertyName"></param>
        public SOLRITRAMenuItemCollection(SOLRITRAMenuBase owner, string propertyName) :
            base(owner, propertyName)
        { }
    }
}
