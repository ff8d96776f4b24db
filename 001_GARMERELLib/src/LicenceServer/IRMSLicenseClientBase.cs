namespace GARMEREL.Lib.LicenceServer
{
    internal interface IRMSLicenseClientBase
    {
        bool CanUseFullDeterminado { get; }
        string InfoVersion { get; }
        string ClientIp { get; }
        int ClientPort { get; }
        int CodigoSeguimento { get; }
        int MDIUniqueId { get; }
        string SegmentDescription { get; }
        int SerieProduto { get; }
        int ThreadId { get; }
        int Version { get; }
        string VALRELINId { get; }
        string ActivationToken { get; }
        string LocalId { get; }

        /// <summary> Obtém o identificador do segmento de acordo com o sistema passado </summary>
        string GetLicenceSegmentIdentify(string sistema);

        /// <summary> Obtém o identificador do produto de acordo com o sistema passado </summary>
        string GetProductId(string sistema);

        SOLRITRALicenseInfoTokenDTO InfoToken { get; }
    }
}
