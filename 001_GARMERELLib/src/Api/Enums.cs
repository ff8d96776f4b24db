/*
 * Declares the enums for API metadata. The StringEnumConverter attribute makes Json.NET read and
 * write ComponentType, FieldType and LinkType by member name rather than by integer.
 * ComponentType, EnumKeyReturnType and FieldType are marked Obsolete with the error flag set, so
 * any reference to them fails to compile. LinkType stays usable, but two of its members carry
 * warning-only Obsolete attributes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema", true)]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ComponentType
    {
        /// <summary>
        /// None is member 0, so it is the value of any field that is never assigned.
        /// </summary>
        None,
        CheckboxGroup,
        Combo,
        DatePicker,
        DatePickerRange,
        Decimal,
        Input,
        Lookup,
        MultiSelect,
        Number,
        Password,
        RadioGroup,
        Select,
        Switch,
        TextArea,
        FilterLayout,
        TableLayout,
        DetailLayout,
        EditLayout,
        Image,
        Upload,
        Tab,
        AdvancedFilterLayout
    }

    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Common", true)]
    public enum EnumKeyReturnType
    {
        EnumNameAsString,
        EnumValueAsInteger,
        EnumValueAsString
    }

    [Obsolete("Movido para o namespace SmartMetadataTools.Schema", true)]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FieldType
    {
        boolean,
        currency,
        date,
        /// <summary>
        /// The @ prefix is required because decimal and string are C# keywords; the converter still
        /// writes them as "decimal" and "string".
        /// </summary>
        @decimal,
        dateTime,
        time,
        number,
        @string,
        image,
        upload,
        moeda
    }

    /// <summary>
    /// Tipo de layout:
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LinkType
    {
        /// <summary>
        /// De detalhe
        /// </summary>
        [Obsolete("Enumerado Detail se tornará obsoleto na versão 2402 e será totalmente removido na versão 2406, utilizar RelatedItems.")]
        Detail,

        /// <summary>
        /// Demais
        /// </summary>
        Other,

        /// <summary>
        /// Campos complementares
        /// </summary>
        [Obsolete("Enumerado ComplementaryFields se tornará obsoleto na versão 2402 e será totalmente removido na versão 2406, utilizar AdditionalFields.")]
        ComplementaryFields,

        /// <summary>
        /// Related items
        /// </summary>
        RelatedItems,

        /// <summary>
        /// Additional fields
        /// </summary>
        AdditionalFields
    }
}
