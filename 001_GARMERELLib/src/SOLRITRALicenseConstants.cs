using System.Collections.Generic;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Constantes de licenciamento.
    /// </summary>
    public static class SOLRITRALicenseConstants
    {
        #region Slots
        /// <summary>
        /// Slot de licença de cada sistema (código do sistema, ver <see cref="CodSistema"/>).
        /// Usado para registrar o uso (SetInfo) de ações filhas e, no License Server, para tentar outro slot
        /// quando o módulo do slot genérico não está contratado.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, int> Slots = new Dictionary<string, int>
        {
            { CodSistema.Pto, 501 },
            { CodSistema.Tst, 502 },
            { CodSistema.Ctb, 503 },
            { CodSistema.Fis, 504 },
            { CodSistema.Acd, 505 },
            { CodSistema.Fin, 506 },
            { CodSistema.Glb, 507 },
            { CodSistema.CRM, 508 },
            { CodSistema.Pat, 509 },
            { CodSistema.Cvn, 510 },
            { CodSistema.PCP, 511 },
            { CodSistema.Bib, 512 },
            { CodSistema.Prj, 513 },
            { CodSistema.Mnt, 514 },
            { CodSistema.Sau, 515 },
            { CodSistema.Fop, 516 },
            { CodSistema.Edu, 517 },
            { CodSistema.Est, 518 },
            { CodSistema.Uni, 519 },
            { CodSistema.Rhu, 520 },
            { CodSistema.Prt, 521 },
            { CodSistema.Imb, 522 },
            { CodSistema.Acp, 523 },
            { CodSistema.Cst, 524 },
            { CodSistema.Gch, 525 },
            { CodSistema.Sso, 526 },
        };
        #endregion
    }
}
