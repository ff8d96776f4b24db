/*
 * Obsolete column descriptor, compile error on use, that pairs a property name with its label and
 * an optional type, format, width and label flag.
 */
using System;
using Newtonsoft.Json;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema", true)]
    public class Column
    {
        /// <summary>
        /// fieldLabel is a nullable bool defaulting to false, so passing null explicitly is the
        /// only way to leave it unset.
        /// </summary>
        public Column(string property, string label, string type = null, bool? fieldLabel = false, string format = null, string width = null, int order = 0)
        {
            Property = property;
            Label = label;
            Type = type;
            FieldLabel = fieldLabel;
            Format = format;
            Width = width;
            Order = order;
        }

        public bool? FieldLabel { get; set; }

        public string Format { get; set; }

        public string Label { get; set; }

        public string Property { get; set; }

        public string Type { get; set; }

        public string Width { get; set; }

        /// <summary>
        /// Newtonsoft skips Order when serializing, so it stays out of the JSON output.
        /// </summary>
        [JsonIgnore]
        public int Order { get; set; }
    }
}
