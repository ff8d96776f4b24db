using System.Collections.Generic;

namespace GARMEREL.Lib.LicenceServer
{
    public enum SOLRITRAContingencyProviderType
    {
        None = 0,
        TestBase = 3
    }

    internal interface IRMSLicenseClient : IRMSLicenseClientBase
    {
        string GetMainThreadId(string user);
        /// <summary> Obtém uma licença de execução com opção ondemand </summary>
        /// <param name="coligada">Código da linha de produto do produto chamado</param>
        /// <param name="sistema">Código interno do sistema chamado genrério não atrelado ao produto</param>
        /// <param name="usuario">Usuário que dispara o processo</param>
        /// <param name="action">Ação que o produto vai executar</param>
        /// <returns>Informações sobre o slot de execução automática para ser liberado tão logo a execução termine</returns>
        SOLRITRALicenseInfo GetLicense(int coligada, string sistema, string usuario, SOLRITRAAction action);
        /// <summary>
        /// Monta Licença de Execução.
        /// </summary>
        SOLRITRALicenseInfo GetLicense(int coligada, string usuario, int slotId, string actionName);
        /// <summary>
        /// Monta Licenca de Execução Opcional.
        /// </summary>
        SOLRITRAIgnorableLicenseInfo GetIgnorableLicense(int coligada, string usuario, int slotId, string actionName);
        /// <summary> Obtém a quantidade máxima de conexões para um slot de execução </summary>
        /// <param name="slotId">Código do Slot da execução a ser verificada a disponibilidade </param>
        /// <returns> Número de slots de execução no SAS  </returns>
        int GetTotal(int slotId);
        /// <summary> Release All Sessions (use in Login and maybe Logout Operation)</summary>
        void ReleaseAllLicences();
        /// <summary>  Libera um License Info referente a execução finalizada </summary>
        /// <param name="info">Resultado da execução da utilização de um slot de license</param>
        void ReleaseLicence(SOLRITRALicenseInfo info);
        void SetInfoUsuario(string user, string userFullName, string userMail, string userIdFluigIdentity);
        /// <summary>
        /// Seta informações sobre a ação na utilização de uma licença.
        /// </summary>
        void SetInfoRotina(int coligada, string sistema, string usuario, SOLRITRAAction action, List<SOLRITRALicenceMetric> metrics);
        /// <summary>
        /// Seta informações sobre a ação na utilização de uma licença com uma licença de execução retornada.
        /// </summary>
        void SetInfoRotina(int coligada, string usuario, int slotId, string actionName, List<SOLRITRALicenceMetric> metrics);
        void SetInfoRotinaForServices(SOLRITRAIgnorableLicenseInfo licenseInfo);
        /// <summary>
        /// Envia as métricas. SetInfoRotina() chama este método caso não tenha parâmetro "async".
        /// </summary>
        void SendMetrics(SOLRITRALicenseInfo licenseInfo, List<SOLRITRALicenceMetric> metrics);
        /// <summary>
        /// Atualiza lastActivityOn para garantir o funcionamento do keep-alive nas estações.
        /// </summary>
        void UpdateLastActivity(int id);
        /// <summary>
        /// Obtém saldo de Ondemand.
        /// </summary>
        int GetOnDemand(int slotId);
        /// <summary>
        /// Obtém saldo de Ondemand pelo sistema.
        /// </summary>
        int GetOnDemand(string sistema);
        /// <summary>
        /// Valida ondemand pelo slot.
        /// </summary>
        bool ValidateOnDemand(int slotId, int recordCount);
        /// <summary>
        /// Valida ondemand pelo sistema.
        /// </summary>
        bool ValidateOnDemand(string sistema, int recordCount);
        /// <summary>
        /// Verifica se produto é Delphi ou .NET
        /// </summary>
        bool IsDelphiEnable();
        /// <summary>
        /// Obtém versão do SMS de acordo com os dados informados no SMS-Central.
        /// </summary>
        string SMSVersion();
        /// <summary>
        /// Obtém as informações do Certificado de Segurança para a UF informada
        /// </summary>
        /// <param name="uf">UF a ser utilizada na busca do Certificado de Segurança</param>
        SOLRITRACsrtInfo GetCSRT(string uf);
        /// <summary>
        /// Retorna o tipo de provedor de contingência. Por exemplo, valores mais de algum domínio.
        /// </summary>
        SOLRITRAContingencyProviderType GetContingencyProviderType();
    }
}
