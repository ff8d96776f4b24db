/*
 * Obsolete image field attribute, compile error on use. It passes the shared settings to
 * BaseFieldAttribute as ComponentType.Image, then marks the field as an image type and records its
 * divider and image size.
 */
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Component", true)]
    public class ImageAttribute : BaseFieldAttribute
    {
        /// <summary>
        /// Empty strings for height and width are stored exactly as given; no default size is
        /// applied here.
        /// </summary>
        public ImageAttribute(string property, string label, string divider = null, bool key = false, string imageHeight = "", string imageWidth = "", bool quickfilter = false, bool required = false, bool optional = false, string help = "", bool disabled = false, string placeholder = "", bool visible = true, bool showRequired = false) : base(ComponentType.Image, property, label, quickfilter, required, optional, help, disabled, placeholder, visible, key, showRequired)
        {
            Field.Type = FieldType.image;
            Field.Divider = divider;
            Field.ImageWidth = imageWidth;
            Field.ImageHeight = imageHeight;
        }
    }
}
