/*
 * Lookup field attribute, obsolete with a warning only. It forwards the shared settings to
 * BaseFieldAttribute as ComponentType.Lookup. It then stores the search service and its filter,
 * the display format, and which fields supply the value and the label.
 */
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Component")]
    public class LookupAttribute : BaseFieldAttribute
    {
        /// <summary>
        /// searchService, format and fieldValue have no defaults and must always be supplied.
        /// fieldLabel defaults to null and searchServiceFilter to an empty string. format is typed
        /// object, so whatever is passed is stored as is.
        /// </summary>
        public LookupAttribute(string property,
            string label,
            string searchService,
            object format,
            string fieldValue,
            string fieldLabel = null,
            bool clean = false,
            bool noAutoComplete = false,
            string searchServiceFilter = "",
            bool quickfilter = false,
            bool required = false,
            bool optional = false,
            string help = "",
            bool disabled = false,
            string placeholder = "",
            bool visible = true,
            bool key = false,
            bool showRequired = false) : base(ComponentType.Lookup, property, label, quickfilter, required, optional, help, disabled, placeholder, visible, key, showRequired)
        {
            Field.SearchService = searchService;
            Field.Format = format;
            Field.FieldLabel = fieldLabel;
            Field.FieldValue = fieldValue;
            Field.Clean = clean;
            Field.NoAutoComplete = noAutoComplete;
            Field.SearchServiceFilter = searchServiceFilter;
        }
    }
}
