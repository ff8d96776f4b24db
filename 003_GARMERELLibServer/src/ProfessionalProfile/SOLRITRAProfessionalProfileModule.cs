/*
 * Decides whether the professional-profile prompt should be shown to the current user, identified
 * by the ClaimsPrincipal name from the context manager. It reads that user's GPERFILPROFISSIONAL
 * row and shows the prompt when no row exists or when the configured notification delay has
 * passed.
 */
namespace GARMEREL.Lib.Server.ProfessionalProfile
{
    /// <summary>
    /// SOLRITRAProfessionalProfileModule
    /// </summary>
    [SOLRITRAServerInfo(typeof(Properties.Resources), "GPERFILPROFISSIONAL", "G")]
    public class SOLRITRAProfessionalProfileModule : SOLRITRAModule, GARMEREL.Lib.Interfaces.Server.IRMSProfessionalProfileModule
    {
        public bool ShowProfessionalProfilePage()
        {
            var showPopup = true;

            using (var dataSet = DBS.QuerySelect("GPERFILPROFISSIONAL", @"SELECT DIASPARANOTIFICACAO, 
                                                   RECMODIFIEDON 
                                              FROM GPERFILPROFISSIONAL 
                                             WHERE CODUSUARIO = :CODUSUARIO", ((System.Security.Claims.ClaimsPrincipal)SOLRITRAContextManager.Principal).Identity.Name))
            {
                // Verifica se tem registro & qtd de dias que o user configurou & se a data já chegou
                if (dataSet != null && dataSet.Rows.Count > 0)
                {
                    // Compares dates only, against local server time. A record modified on day 10
                    // with 30 days configured gives day 40, so the prompt shows from day 40 on and
                    // stays hidden before it. The day count is converted with ToInt16.
                    showPopup = SOLRITRAConvert.ToDateTime(dataSet.Rows[0]["RECMODIFIEDON"])
                              .AddDays(SOLRITRAConvert.ToInt16(dataSet.Rows[0]["DIASPARANOTIFICACAO"])).Date <= System.DateTime.Now.Date;
                }
            }

            return showPopup;
        }
    }
}
