using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Init.MenuImage - Contains Images referenced in the configuration file
    /// </summary>
    /// <remarks>Contains Images referenced in the configuration file</remarks>
    [Serializable()]
    [DataContract]
    [KnownType(typeof(Bitmap))]
    public class SOLRITRAMenuImage
    {
        /// <summary>
        /// Returns the key identifying the image.
        /// </summary>
        /// <remarks>Identifies the image reference by Id in the ImageIndex attribute</remarks>
        /// <value>A value of type String</value>
        [DataMember()]
        [DefaultValue((string)null)]
        public string Key
        {
            get; set;
        }

        /// <summary>
        /// Returns the reference to the image.
        /// </summary>
        /// <remarks>Returns the reference to the image</remarks>
        /// <remarks>Sets the image variable with values of type Image</remarks>
        /// <value>A value of type Image</value>
        [DataMember()]
        [DefaultValue((string)null)]
        public Image Image
        {
            get; set;
        }
    }
}
