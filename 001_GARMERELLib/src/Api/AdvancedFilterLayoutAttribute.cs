/*
 * Tags the advanced filter layout with ComponentType.AdvancedFilterLayout and a visibility flag;
 * because it is marked obsolete with error set, any use fails to compile.
 */
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Layout", true)]
    public class AdvancedFilterLayoutAttribute
            : BaseLayoutAttribute
    {
        public AdvancedFilterLayoutAttribute(
            bool visible = true)
            : base(ComponentType.AdvancedFilterLayout, visible: visible)
        {
            Layout.Visible = visible;
        }
    }
}
