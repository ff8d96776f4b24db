/*
 * Obsolete layout attributes that each build one BaseField. The field describes how a property is
 * laid out for a given component type: grid widths per breakpoint, pull offsets, visibility, order
 * and display flags. The base constructor creates the BaseField and copies its arguments into it.
 * Each subclass passes its fixed ComponentType and its own subset of arguments, then sets extra
 * fields such as image sizes once the base constructor has run. Most of these classes carry the
 * obsolete error flag, so using them fails compilation; EditLayoutAttribute only produces a
 * warning.
 */
using System;

namespace GARMEREL.Lib.Api
{
    /// <summary>
    /// Passing true as the second Obsolete argument turns every use into a compile error, and the
    /// message names the namespace that replaces this type. AllowMultiple lets one property carry
    /// several layout attributes. AttributeUsage is itself inherited, so the derived layout
    /// attributes keep these settings.
    /// </summary>
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Layout", true)]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public class BaseLayoutAttribute : Attribute
    {
        /// <summary>
        /// When a subclass stops passing arguments early, the later ones fall back to their
        /// defaults. FilterLayoutAttribute, for example, always ends with Tag, Inverse, Disabled
        /// and Readonly false, Color empty and AllowColumnsManager true.
        /// </summary>
        public BaseLayoutAttribute(ComponentType componentType, int gridColumns = 0, int gridSmColumns = 0, int gridMdColumns = 0, int gridLgColumns = 0, int gridXlColumns = 0, int gridSmPull = 0, int gridMdPull = 0, int gridLgPull = 0, int gridXlPull = 0, bool visible = true, string divider = "", int order = 0, bool tag = false, string color = "", bool inverse = false, bool disabled = false, bool _readonly = false, bool allowColumnsManager = true)
        {
            // Layout is an auto-property that is still null while this constructor runs, so the
            // coalesce always creates a fresh BaseField for each attribute instance.
            Layout = Layout ?? new BaseField();
            Layout.ComponentType = componentType;
            Layout.GridColumns = gridColumns;
            Layout.GridSmColumns = gridSmColumns;
            Layout.GridMdColumns = gridMdColumns;
            Layout.GridLgColumns = gridLgColumns;
            Layout.GridXlColumns = gridXlColumns;
            Layout.GridSmPull = gridSmPull;
            Layout.GridMdPull = gridMdPull;
            Layout.GridLgPull = gridLgPull;
            Layout.GridXlPull = gridXlPull;
            Layout.Visible = visible;
            Layout.Divider = divider;
            Layout.Order = order;
            Layout.Tag = tag;
            Layout.Color = color;
            Layout.Inverse = inverse;
            Layout.Disabled = disabled;
            Layout.Readonly = _readonly;
            Layout.AllowColumnsManager = allowColumnsManager;
        }

        /// <summary>
        /// Subclass constructor bodies run after the base constructor, so this is already populated
        /// when they write image sizes or other extras into it.
        /// </summary>
        public BaseField Layout { get; set; }
    }

    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Layout", true)]
    public class DetailLayoutAttribute : BaseLayoutAttribute
    {
        /// <summary>
        /// Passes no disabled or readonly values, so both stay false. Note that imageHeight comes
        /// before imageWidth in this parameter list.
        /// </summary>
        public DetailLayoutAttribute(
            int gridColumns = 0,
            int gridSmColumns = 0,
            int gridMdColumns = 0,
            int gridLgColumns = 0,
            int gridXlColumns = 0,
            int gridSmPull = 0,
            int gridMdPull = 0,
            int gridLgPull = 0,
            int gridXlPull = 0,
            bool visible = true,
            string divider = "",
            int order = 0,
            bool tag = false,
            string color = "",
            bool inverse = false,
            string imageHeight = "",
            string imageWidth = "") : base(ComponentType.DetailLayout, gridColumns, gridSmColumns, gridMdColumns, gridLgColumns, gridXlColumns, gridSmPull, gridMdPull, gridLgPull, gridXlPull, visible, divider, order, tag, color, inverse)
        {
            Layout.ImageWidth = imageWidth;
            Layout.ImageHeight = imageHeight;
        }
    }

    /// <summary>
    /// Without the error flag, uses of this attribute raise only an obsolete warning, unlike its
    /// siblings in this file.
    /// </summary>
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Layout")]
    public class EditLayoutAttribute : BaseLayoutAttribute
    {
        /// <summary>
        /// Tag, color and inverse are fixed to false, empty and false so that disabled and readonly
        /// can be passed by position after them.
        /// </summary>
        public EditLayoutAttribute(int gridColumns = 0,
             int gridSmColumns = 0,
             int gridMdColumns = 0,
             int gridLgColumns = 0,
             int gridXlColumns = 0,
             int gridSmPull = 0,
             int gridMdPull = 0,
             int gridLgPull = 0,
             int gridXlPull = 0,
             bool visible = true,
             string divider = "",
             int order = 0,
             bool disabled = false,
             bool _readonly = false) : base(ComponentType.EditLayout, gridColumns, gridSmColumns, gridMdColumns, gridLgColumns, gridXlColumns, gridSmPull, gridMdPull, gridLgPull, gridXlPull, visible, divider, order, false, "", false, disabled, _readonly)
        {
        }
    }

    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Layout", true)]
    public class FilterLayoutAttribute : BaseLayoutAttribute
    {
        public FilterLayoutAttribute(
             int gridColumns = 0,
             int gridSmColumns = 0,
             int gridMdColumns = 0,
             int gridLgColumns = 0,
             int gridXlColumns = 0,
             int gridSmPull = 0,
             int gridMdPull = 0,
             int gridLgPull = 0,
             int gridXlPull = 0,
             bool visible = true,
             string divider = "",
             int order = 0) : base(ComponentType.FilterLayout, gridColumns, gridSmColumns, gridMdColumns, gridLgColumns, gridXlColumns, gridSmPull, gridMdPull, gridLgPull, gridXlPull, visible, divider, order)
        {
        }
    }

    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Layout", true)]
    public class TableLayoutAttribute : BaseLayoutAttribute
    {
        /// <summary>
        /// Every grid column and pull value is zero and the divider is empty; the table width comes
        /// from widthColumnTable instead.
        /// </summary>
        public TableLayoutAttribute(int widthColumnTable = 0, bool visible = true, int order = 0, string imageHeight = "", string imageWidth = "", bool allowColumnsManager = true) : base(ComponentType.TableLayout, 0, 0, 0, 0, 0, 0, 0, 0, 0, visible, string.Empty, order, false, "", false)
        {
            Layout.WidthColumnTable = widthColumnTable;
            Layout.ImageWidth = imageWidth;
            Layout.ImageHeight = imageHeight;
            // The base call leaves AllowColumnsManager at its default of true, so this assignment
            // is what applies the caller's value.
            Layout.AllowColumnsManager = allowColumnsManager;
        }
    }
}
