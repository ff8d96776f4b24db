using System;
using GARMEREL.Lib;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Init.MenuImageCollection - Contains the sett of visual images referenced in the configuration file
    /// </summary>
    /// <remarks>Contains the sett of visual images referenced in the configuration file</remarks>
    [Serializable()]
    public class SOLRITRAMenuImageCollection : SOLRITRAMenuBaseCollection<SOLRITRAMenuImage>
    {
        /// <summary>
        /// Constructor of the class, allows create a simple instance 
        /// </summary>
        /// <remarks>Constructor of the class, allows create a simple instance without owner attributes</remarks>
        protected SOLRITRAMenuImageCollection() : base() { }

        /// <summary>
        /// Constructor of the class, allows create a instance 
        /// </summary>
        /// <remarks>Constructor of the class, allows create a instance without owner attributes</remarks>
        /// <param name="owner"></param>
        /// <param name="propertyName"></param>
        public SOLRITRAMenuImageCollection(SOLRITRAMenuBase owner, string propertyName) :
            base(owner, propertyName)
        { }
    }
}
