/*
 * Defines a WCF contract for import/export providers. A caller checks import permission for a
 * user, exports a record picked by key values into a data item, and imports that item back under a
 * user code.
 */
using System.ServiceModel;

namespace GARMEREL.Lib.ImpExp
{
    #region interface base dos provedores de chave do ImpExp

    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSImpExpProvider : IRMSServer
    {
        [OperationContract]
        void CheckImportSecurity(int codColigada, string codSistema, string codUsuario);

        [OperationContract]
        SOLRITRAImpExpDataItem Export(bool exportToValrelinShare, SOLRITRAContext context, params object[] Key);

        /// <summary>
        /// The item is passed by ref, so the implementation may hand the caller back a different
        /// instance.
        /// </summary>
        [OperationContract]
        void Import(ref SOLRITRAImpExpDataItem item, string codUsuario);

        //Metodo que facilita a escolha do Login Mask na ferramenta de administração.
        [OperationContract]
        string GetUserControlName();
    }

    #endregion
}
