using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Ambiente (tipo de cliente) em que o usuário está.
    /// </summary>
    [Serializable]
    public enum SOLRITRAEnvironment
    {
        /// <summary>
        /// Ambiente não informado.
        /// </summary>
        Undefined = -1,

        /// <summary>
        /// Cliente Delphi.
        /// </summary>
        Delphi = 0,

        /// <summary>
        /// Portal Web.
        /// </summary>
        PortalWeb = 2,

        /// <summary>
        /// Aplicação Web.
        /// </summary>
        Web = 3,

        /// <summary>
        /// Cliente .NET (MDI do RM).
        /// </summary>
        RM = 4,

        /// <summary>
        /// FrameHTML.
        /// </summary>
        FrameHTML = 5,

        /// <summary>
        /// Chamadas por WebServices.
        /// </summary>
        WebServices = 6,

        /// <summary>
        /// TOTVS Gestão.
        /// </summary>
        TOTVSGestao = 7
    }
}
