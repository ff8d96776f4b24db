using System;

namespace GARMEREL.Lib.Api
{
    /// <summary>
    /// Atributo utilizado para implementação do componente de Checkbox Group, onde serão criados multiplos CheckBoxes
    /// uma para cada opção configurada no Options
    /// </summary>
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Component", true)]
    public class CheckboxGroupAttribute : BaseFieldAttribute
    {
        public CheckboxGroupAttribute(
            string property, 
            string label, 
            object options = null, 
            int columns = 1,
            bool quickfilter = false,
            bool required = false,
            bool optional = false,
            string help = "",
            bool disabled = false,
            string placeholder = "",
            bool visible = true,
            bool key = false,
            bool showRequired = false)
            : base(ComponentType.CheckboxGroup, property, label, quickfilter, required, optional, help, disabled, placeholder, visible, key, showRequired, allowColumnsManager: true)
        {
            Field.OptionsMulti = true;
            Field.Options = options;
            Field.Columns = columns;            
        }
    }
}
