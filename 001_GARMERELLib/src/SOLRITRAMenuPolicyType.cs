using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Tipo de uma política do item do menu.
    /// </summary>
    [Serializable()]
    public enum SOLRITRAMenuPolicyType
    {
        /// <summary>
        /// Política (permissão) propriamente dita.
        /// </summary>
        Policy = 0,

        /// <summary>
        /// Pasta que apenas agrupa outras políticas.
        /// </summary>
        Folder = 1
    }
}
