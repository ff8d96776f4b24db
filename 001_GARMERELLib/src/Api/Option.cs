/*
 * Obsolete label and value pair, compile error on use. Value is typed object, so any kind of value
 * fits.
 */
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema", true)]
    public class Option
    {
        public Option(object value, string label)
        {
            this.Label = label;
            this.Value = value;
        }

        public string Label { get; set; }

        public object Value { get; set; }
    }
}
