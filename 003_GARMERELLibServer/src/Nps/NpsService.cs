using GARMEREL.Lib.Configuration.ConfigGlobal;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Data.ORM.Utils;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Jobs;
using GARMEREL.Lib.Nps;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Dapper;
using GARMEREL.Lib.Server.Properties;
using Totvs.Snowden.Dto.Nps;
using Totvs.Snowden.Nps;
using Totvs.Snowden.Utils;
using GARMEREL.Lib.Configuration;

namespace GARMEREL.Lib.Server.Nps
{
    [SOLRITRAServerInfo(typeof(Resources), "SLibNPSServer", "G")]
    public class NpsService : SOLRITRAServer, IClientNpsService, IServerNpsService
    {
        #region Ambientes
        [Localizable(false)]
        private const string PRODUCAO = "Produção";

        [Localizable(false)]
        private const string HOMOLOGACAO = "Homologação";
        #endregion

        internal struct CanSendAnswerRequest : INpsId, INpsUserId
        {
            public string ProductLine { get; set; }
            public string ProductName { get; set; }
            public string TotvsClientId { get; set; }
            public string UserId { get; set; }
        }

        private bool CanSendAsnwer(CanSendAnswerRequest req, DateTime userCreateDate)
        {
            using (var service = SOLRITRABroker.CreateServer<INpsAnswerStatusService>("NpsAnswerStatusService"))
            {
                try
                {
                    var task = service.CanSendAnswerAsync(req, userCreateDate);
                    return task.GetAwaiter().GetResult();

                }
                catch (Exception e)
                {
                    // Falhas ao recuperar status não serão propagadas para o cliente
                    // e não desativam as NPSs.
                    Trace.WriteLine(string.Format("[{0}] [{1}] Erro ao recuperar status de resposta: {2}", DateTime.Now, nameof(NpsService), e));
                    return false;
                }
            }
        }

        /// <summary>
        /// Obtém informações para exibição da pesquisa NPS de um produto no cliente.
        /// Devem estar satisfeitos os requisitos (essa resposta pode indicar se eles forem satisfeitos
        /// no servidor):
        /// - NPS disponível no cliente
        /// - NPS disponível para o produto no cliente
        /// - O usuário crítico não responderá uma pesquisa há menos tempo
        /// do que o mínimo permitido
        /// Caso algum desses requisitos não seja atendido, a resposta é nula.
        /// </summary>
        /// <param name="codSistema">Nome curto (e.g., "G") do produto considerado</param>
        /// <param name="codUsuario">Código do usuário no produto (parâmetro <tt>codUsuarioServico</tt> de SLIBGLOBALPROC)</param>
        public NpsDisplayParams GetDisplayParamsOrNull(string codSistema, string codUsuario)
        {
            if (!NpsSettings.Enabled) return null;
            
            var productInfo = GetProductInfo(codSistema);

            var userCreateDate = GetUserInfo(codUsuario).UserCreateDate;

            var req = new CanSendAnswerRequest
            {
                ProductName = productInfo.Descricao,
                ProductLine = "GARMEREL",
                TotvsClientId = SOLRITRALicence.GetTotvsId(),
                UserId = codUsuario
            };

            var canSend = CanSendAsnwer(req, userCreateDate);
            if (!canSend) return null;

            return new NpsDisplayParams
            {
                ProductName = productInfo.Descricao,
                DisplayName = productInfo.Descricao
            };
        }

        internal struct ProductInfo
        {
            public string NomeSistema { get; set; }
            public string Descricao { get; set; }
        }

        private ProductInfo GetProductInfo(string codSistema)
        {
            InitServer();

            var paramsDictionary = new Dictionary<string, object>();
            var codSistemaParameter = paramsDictionary.AddNewParameterAndNameIt("CODSISTEMA", codSistema, DBS.Dialect);

            var sql = $"SELECT NOMESISTEMA, DESCRICAO FROM GSISTEMA WHERE CODSISTEMA = {codSistemaParameter}";
            return DBS.Connection.QuerySingle<ProductInfo>(sql, paramsDictionary.ToDynamicParameters());
        }

        /// <summary>
        /// Informações do usuário a serem enviadas ao serviço de NPS.
        /// O código pode não ser igual ao código em GUSUARIO; depende do parâmetro
        /// CODUSUARIOSERVICO em SLIBGLOBALPROC.
        /// </summary>
        public NpsUserInfo GetUserInfo(string codUsuario)
        {
            InitServer();

            var paramsDictionary = new Dictionary<string, object>();
            var codUsuarioParameter = paramsDictionary.AddNewParameterAndNameIt("1", codUsuario, DBS.Dialect);

            var sql = $@"SELECT 
            GUSUARIO.CODUSUARIO as UserId,
            GUSUARIO.RECCREATEDON as UserCreateDate,
            (CASE WHEN PPESSOA.EMAIL IS NULL THEN GUSUARIO.EMAIL ELSE PPESSOA.EMAIL END) as UserEmail,
            (CASE WHEN PPESSOA.NOME IS NULL THEN GUSUARIO.NOME ELSE PPESSOA.NOME END) as UserName
          FROM GUSUARIO {DBS.Dialect.NoLockStatment}
            LEFT JOIN PPESSOA {DBS.Dialect.NoLockStatment} ON PPESSOA.CODUSUARIO = GUSUARIO.CODUSUARIO
          WHERE GUSUARIO.CODUSUARIO = {codUsuarioParameter}";
            return DBS.Connection.QueryFirst<NpsUserInfo>(sql, paramsDictionary);
        }

        public string GetProductEnvironment()
        {
            InitServer();

            using (var service = SOLRITRABroker.CreateObject<IGParamsModule>("GPARAMSModule"))
            {
                service.SetDbServices(DBS);
                return service.CachedGParams.Environment == 1
                    ? PRODUCAO
                    : HOMOLOGACAO;
            }
        }
    }
}
