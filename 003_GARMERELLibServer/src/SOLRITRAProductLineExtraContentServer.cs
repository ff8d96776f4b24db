using System.Data;
using System.Linq;
using GARMEREL.Lib.LicenseServer;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Parte extra do código da linha de produto enviada ao License Server no LS003 ("SOLRITRAProductLineExtraContentServer"):
    /// o produto e a linha já vão nas versões; a parte extra são os códigos comerciais dos sistemas instalados na base
    /// (GSISTEMA.CODSISTCOMERCIAL), em ordem e separados por ';'.
    /// </summary>
    [SOLRITRAServerInfo()]
    public class SOLRITRAProductLineExtraContentServer : SOLRITRAServer, IRMSProductLineExtraContent
    {
        #region IRMSProductLineExtraContent

        public string GetProductLineExtraContent()
        {
            InitServer();
            DataTable sistemas = DBS.QuerySelect("GSISTEMA", @"SELECT DISTINCT CODSISTCOMERCIAL FROM GSISTEMA (NOLOCK)
                WHERE CODSISTCOMERCIAL IS NOT NULL ORDER BY CODSISTCOMERCIAL");
            return string.Join(";", sistemas.Rows.Cast<DataRow>().Select(r => SOLRITRAConvert.ToString(r[0], string.Empty).Trim()).Where(c => c.Length > 0));
        }

        #endregion
    }
}
