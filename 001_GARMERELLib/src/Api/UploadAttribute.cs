/*
 * Builds an Upload field. The shared settings go to the base constructor, then the upload type,
 * divider, name, url and auto-upload flag are set. A restrictions object is attached from the
 * extension list and the file count and size limits.
 */
using System;
using System.Linq;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Component", true)]
    public class UploadAttribute : BaseFieldAttribute
    {
        public UploadAttribute(
            string property,
            string label, 
            string divider = null,
            bool key = false,
            string name = null,
            string url = null,
            bool autoUpload = false,
            bool hideRestrictionsInfo = false,
            bool hideSelectButton = false,
            bool hideSendButton = false,
            string[] allowedExtensions = null,
            int maxFiles = 0,
            long maxFileSize = 0,
            long minFileSize = 0,
            bool quickfilter = false,
            bool required = false,
            bool optional = false,
            string help = "",
            bool disabled = false,
            string placeholder = "",
            bool visible = true,
            bool showRequired = false) 
            : base(ComponentType.Upload, property, label, quickfilter, required, optional, help, disabled, placeholder, visible, key, showRequired, allowColumnsManager: true)
        {
            Field.Type = FieldType.upload;
            Field.Divider = divider;
            Field.Name = name;
            Field.Url = url;
            Field.AutoUpload = autoUpload;

            // With the defaults, hideRestrictionsInfo is false, so Restrictions is created; it
            // stays null only when all three hide flags are true and no extension list or nonzero
            // limit is given.
            if (!hideRestrictionsInfo
                || !hideSelectButton
                || !hideSendButton
                || allowedExtensions != null
                || maxFiles != 0
                || maxFileSize != 0
                || minFileSize != 0
                )
            {
                // A null extension array stays null through ?. instead of becoming an empty list.
                Field.Restrictions = new UploadFileRestrictions(allowedExtensions?.ToList(), maxFiles, maxFileSize, minFileSize);
            }
        }
    }
}
