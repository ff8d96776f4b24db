/*
 * Holds the client's activation token, local id and VALRELIN id, returned together by the licence
 * service's GetInfoToken.
 */
using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.LicenceServer
{
    /// <summary>
    /// Dados do token do cliente licenciado (Lic.Ini).
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRALicenseInfoTokenDTO
    {
        #region Propriedades
        [DataMember] public string ActivationToken { get; set; }
        [DataMember] public string LocalId { get; set; }
        [DataMember] public string ValrelinId { get; set; }
        #endregion
    }
}
