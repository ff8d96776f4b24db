using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Modo de tratamento da ação associada ao item do menu.
    /// </summary>
    [Serializable()]
    public enum SOLRITRAMenuActionMode
    {
        /// <summary>
        /// Somente a ação (padrão).
        /// </summary>
        Default = 0,

        /// <summary>
        /// Ação normal.
        /// </summary>
        Action = 1,

        /// <summary>
        /// Restaura o leiaute padrão.
        /// </summary>
        ResetLayout = 2,

        /// <summary>
        /// Edita o leiaute corrente.
        /// </summary>
        EditLayout = 3,

        /// <summary>
        /// Desenha o leiaute.
        /// </summary>
        DesignLayout = 4
    }
}
