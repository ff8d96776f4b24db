/*
 * Groups plain settable values into one parameter object; it holds no logic or checks, so integer
 * fields stay zero and strings stay null until a caller sets them.
 */
using System;
using System.Data.SqlClient;

namespace GARMEREL.Lib
{
    public class SOLRITRADownloadControllerParams
    {
        public int CodColigada { get; set; }
        public String CodSistema { get; set; }
        public String CodUsuario { get; set; }
        public int CodFilial { get; set; }
        public int CodTipoCurso { get; set; }
        public int IdPrj { get; set; }
        public String ChapaFuncionario { get; set; }
        public String DirectoryBase { get; set; }
    }
}
