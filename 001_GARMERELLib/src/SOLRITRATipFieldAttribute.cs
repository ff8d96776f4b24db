/*
 * Property-only attribute holding a tooltip text, fixed once by its constructor.
 */
using System;

namespace GARMEREL.Lib
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SOLRITRATipFieldAttribute : Attribute
    {
        public readonly string ToolTip;

        public SOLRITRATipFieldAttribute(string toolTip)
        {
            ToolTip = toolTip;
        }
    }
}
