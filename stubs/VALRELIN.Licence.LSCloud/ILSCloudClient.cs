// Stand-in de VALRELIN.Licence.LSCloud.ILSCloudClient (cliente do License Server do fabricante, que nenhum registro serve):
// as operações que o servidor de licenças do GARMEREL pede ao License Server.
using System;

namespace VALRELIN.Licence.LSCloud
{
    public interface ILSCloudClient : IDisposable
    {
        /// <summary> Credencial da licença devolvida pelo License Server. </summary>
        byte[] Credential { get; }

        string LSGetInfo(LSGetInfoRequest request);
        string LSSetInfo<T>(T request);
        int LSGetOnDemand(LSOnDemandRequest request);
        string LSGetLicense(LSRequest request);
        int LSGetTotal(int slot);
        int LSGetVersion();
        int LSReleaseLicense();
        int LSRenewLicense();
        int LSSendMetric(string metrics);
        string LSGetActivationToken(LSGetInfoRequest request);
        DateTime LSGetContractDate();
        string LSGetCSRT(string uf);
    }
}
