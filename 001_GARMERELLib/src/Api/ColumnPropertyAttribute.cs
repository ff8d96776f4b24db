/*
 * Attaches one table column description to a property. Several can sit on the same property, each
 * keeping its data in Column while its inherited ApiField stays empty.
 */
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Common", true)]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class ColumnPropertyAttribute : BaseFieldAttribute
    {
        public ColumnPropertyAttribute(string property, string label, string type = null, bool fieldLabel = false, string format = null, string width = null, int order = 0) => Column = new Column(property, label, type, fieldLabel, format, width, order);

        public Column Column { get; set; }
    }
}
