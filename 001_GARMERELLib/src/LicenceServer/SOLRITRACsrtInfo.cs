using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.LicenceServer
{
    /// <summary>
    /// Código de Segurança do Responsável Técnico (CSRT) da UF, devolvido pelo License Server,
    /// ou o erro que ele devolveu.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRACsrtInfo
    {
        #region Construtores
        public SOLRITRACsrtInfo() { }

        public SOLRITRACsrtInfo(SOLRITRALicenseError error)
        {
            Error = error;
        }
        #endregion

        #region Propriedades
        [DataMember] public string Cnpj { get; set; }
        [DataMember] public string Contact { get; set; }
        [DataMember] public string Mail { get; set; }
        [DataMember] public string Phone { get; set; }
        /// <summary> CSRT cifrado com o VALRELINId. </summary>
        [DataMember] public string Csrt { get; set; }
        /// <summary> Identificador do CSRT cifrado com o VALRELINId. </summary>
        [DataMember] public string IdCsrt { get; set; }
        [DataMember] public SOLRITRALicenseError Error { get; set; }
        #endregion

        #region Métodos
        public bool HasError()
        {
            return Error != null;
        }
        #endregion
    }
}
