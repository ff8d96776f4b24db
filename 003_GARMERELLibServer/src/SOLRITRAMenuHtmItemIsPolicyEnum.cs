using System;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Indica se uma linha de GMENUHTML (coluna ISPOLICY) é uma política ou uma opção do menu.
    /// </summary>
    [Serializable()]
    public enum SOLRITRAMenuHtmItemIsPolicyEnum
    {
        /// <summary>
        /// Opção do menu (não é política).
        /// </summary>
        NoPolicy = 0,

        /// <summary>
        /// Política (permissão) de uma opção.
        /// </summary>
        Policy = 1
    }
}
