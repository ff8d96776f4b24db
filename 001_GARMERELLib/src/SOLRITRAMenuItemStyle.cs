using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Estilo do item na barra do menu.
    /// </summary>
    [Serializable()]
    public enum SOLRITRAMenuItemStyle
    {
        /// <summary>
        /// Botão simples (padrão).
        /// </summary>
        Default = 0,

        /// <summary>
        /// Lista suspensa.
        /// </summary>
        DropDown = 1,

        /// <summary>
        /// Botão dividido (ação e lista suspensa).
        /// </summary>
        SplitButton = 2
    }
}
