/*
 * Holds the settings shared by schema fields: upload options, property path and label, grid widths
 * per screen size, visibility, group placement and display flags. ApiField extends it, and the
 * field attributes fill it through their constructors. Most members use
 * DefaultValueHandling.Ignore, so a value equal to its declared default, or to the type's default
 * when none is declared, is dropped from the JSON. A consumer must therefore read a missing key as
 * that default.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema", true)]
    public class BaseField
    {
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int DragDropHeight { get; set; }

        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Url { get; set; }

        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name { get; set; }

        /// <summary>
        /// No DefaultValue is declared, so false, the bool default, is what gets omitted.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool AutoUpload { get; set; }

        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Dictionary<string, string> Headers { get; set; }

        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Directory { get; set; }

        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool DragDrop { get; set; }

        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool HideRestrictionsInfo { get; set; }

        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool HideSelectButton { get; set; }

        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool HideSendButton { get; set; }

        /// <summary>
        /// Omitted while null; UploadAttribute creates it unless every hide flag is set and no
        /// restriction is given.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public UploadFileRestrictions Restrictions { get; set; }

        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string FormField { get; set; }

        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ImageHeight { get; set; }

        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ImageWidth { get; set; }

        /// <summary>
        /// Lower Order values are written first: Property at -3 and Label at -2 come before members
        /// without an Order, so each field's JSON opens with its property path and label.
        /// </summary>
        [JsonProperty(Order = -3)]
        public string Property { get; set; }

        [JsonProperty(Order = -2)]
        public string Label { get; set; }

        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? Key { get; set; }

        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? Disabled { get; set; }

        /// <summary>
        /// Grid widths and pulls per screen size: 0 is omitted, so only the breakpoints actually
        /// set reach the JSON.
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? GridColumns { get; set; }

        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? GridSmColumns { get; set; }

        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? GridMdColumns { get; set; }

        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? GridLgColumns { get; set; }

        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? GridXlColumns { get; set; }

        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? GridSmPull { get; set; }

        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? GridMdPull { get; set; }

        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? GridLgPull { get; set; }

        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? GridXlPull { get; set; }

        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? WidthColumnTable { get; set; }

        /// <summary>
        /// The declared default is true, so a visible field omits the key and only false is
        /// written.
        /// </summary>
        [DefaultValue(true), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? Visible { get; set; }

        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Divider { get; set; }

        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Order { get; set; }

        /// <summary>
        /// Has no Ignore handling, so it follows the serializer's null settings; UploadAttribute
        /// and the date attributes set it.
        /// </summary>
        public FieldType? Type { get; set; }

        /// <summary>
        /// ComponentType.None is omitted; each attribute constructor that takes a component type
        /// sets it.
        /// </summary>
        [DefaultValue(ComponentType.None), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public ComponentType ComponentType { get; set; }

        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? Tag { get; set; }

        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Color { get; set; }

        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? Inverse { get; set; }

        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? Readonly { get; set; }

        /// <summary>
        /// Links a field to a group; GroupAttribute(key) sets only this, while the full
        /// GroupAttribute constructor also sets title, order and component type.
        /// </summary>
        public string GroupKey { get; set; }

        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int GroupOrder { get; set; }

        public string GroupTitle { get; set; }

        [DefaultValue(ComponentType.None), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public ComponentType GroupComponentType { get; set; }

        /// <summary>
        /// Never serialized; GroupAttribute sets it to true only on the instance that defines a
        /// group, not on those that refer to one by key.
        /// </summary>
        [JsonIgnore]
        public bool IsGroup { get; set; }

        /// <summary>
        /// A new BaseField starts at false, which differs from the declared true, so false is
        /// written; BaseFieldAttribute's full constructor passes true unless told otherwise, and
        /// true is then omitted.
        /// </summary>
        [DefaultValue(true), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool AllowColumnsManager { get; set; }

        /// <summary>
        /// Initialized to false, matching its declared default, so it is omitted until set to true.
        /// </summary>
        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool AutoFocus { get; set; } = false;
    }
}
