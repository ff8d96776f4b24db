using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GARMEREL.Lib.LicenceServer;
using GARMEREL.Lib.Log;
using GARMEREL.Lib.Client;


namespace GARMEREL.Lib
{
	/// <summary>
	/// Classe responsável por implementações de negócio para lidar com licenciamento de sistemas modernos e licenciamento próprio RM.
	/// </summary>
	public static class SOLRITRALicence
	{
		#region "Licencing of Child Services"
		//IDs de Slots de uso interno para algumas rotinas.
		public const int SLOT_BASEDETESTE = 4007;
		#endregion // "Licencing of Child Services"

		static ConcurrentDictionary<string, IRMSLicenseClient> _licenceProvidersCache = new ConcurrentDictionary<string, IRMSLicenseClient>();
		static readonly object Lock = new object();
		/// <summary>
		/// Obtém o provedor de licenças atual de acordo com a chave gerada a partir do usuário logado, a coligada e o ambiente, que quando
        /// modificado pode gerar a instanciação de um novo provedor de licença
		/// </summary>
		private static IRMSLicenseClient LicenceProvider
		{
			get
			{
                string key = $"{SOLRITRAContextManager.Principal?.ConnectionId}|{SOLRITRAContextManager.Principal?.CodColigada}|{SOLRITRASession.Context?.Environment}";

                if (!_licenceProvidersCache.TryGetValue(key, out IRMSLicenseClient licenseProvider))
				{
                    licenseProvider = GetLicenseProvider(key);
				}

                return licenseProvider;
			}
		}

        private static IRMSLicenseClient GetLicenseProvider(string key)
        {
            int timeOut = 180000;
            IRMSLicenseClient licenseProvider;

            if (Monitor.TryEnter(Lock, timeOut))
            {
                try
                {
                    licenseProvider = _licenceProvidersCache.GetOrAdd(key, k => SOLRITRALicenseClientFactory.GetImplementation());
                }
                finally
                {
                    Monitor.Exit(Lock);
                }
            }
            else
            {
                // Tratativa caso a obtenção da uma instância do provedor de licenças esteja demorando mais que o permitido pelo parâmetro timeOut
                licenseProvider = _licenceProvidersCache.GetOrAdd(key, k => SOLRITRALicenseClientFactory.GetImplementation());
                SOLRITRASnowden.Write($"Está demorando muito para criar uma instância do provedor de licenças (RMSLICENSECLIENTFACTORY) : Tempo > {timeOut / 60000} minutos.");
            }

            return licenseProvider;
        }

        private static void Clear()
        {
            _licenceProvidersCache.Clear();
        }


		/// <summary>
		/// Obtém a versão da biblioteca de licenciamento.
		/// </summary>
		/// <returns>O número da versão interna da biblioteca.</returns>
		public static int Version
		{
			get { return LicenceProvider.Version; }
		}

		/// <summary>
		/// Obtém o nome(tipo) da implementação do provedor de licenças.
		/// </summary>
		public static string ProviderName
		{
			get { return LicenceProvider.GetContingencyProviderType().ToString(); }
		}

		/// <summary>
		/// Obtém informação se a base utilizada é de teste.
		/// </summary>
		public static bool IsTestBase
		{
			get { return (LicenceProvider is SOLRITRALicenseClientTestProvider); }
		}

		/// <summary>
		/// Informa se pode ser utilizado todos os determinados.
		/// </summary>
		/// <returns><c>true</c> Caso possa usar os determinados do Colega.</returns>
		public static bool CanUseFullDetermined()
		{
			return LicenceProvider.CanUseFullDeterminado;
		}

		/// <summary>
		/// Retorna o nome do segmento do cliente.
		/// </summary>
		/// <returns>O nome do segmento do cliente.</returns>
		public static string GetClientSegment()
		{
			return LicenceProvider.SegmentDescription;
		}
		/// <summary>
		/// Retorna o código do segmento do cliente.
		/// </summary>
		/// <returns>O código do segmento do cliente.</returns>
		public static int GetCodigoSegmento()
		{
			return LicenceProvider.CodigoSeguimento;
		}

		/// <summary>
		/// Obtém versões de informação do cliente a partir da TTOTVS_SEGMENTO.
		/// </summary>
		/// <returns>Uma string formatada.</returns>
		public static string GetInfoVersion()
		{
			if (IsTestBase)
				return string.Empty;
			else
				return LicenceProvider.InfoVersion;
		}

		public static string GetLicenceSegmentIdentify(string sistema)
		{
			return LicenceProvider.GetLicenceSegmentIdentify(sistema);
		
		}

		/// <summary>
		/// Obtém informação se a rotina é delphi.
		/// O modelo de negócios da RM requer que algumas telas permaneçam
		/// ativas para atender um fluxo de trabalho. O método IsDelphiEnable
		/// fornece a informação se a rotina atual é avulsa ou uma filha.
		/// </summary>
		/// <returns><c>true</c> se é delphi.</returns>		
		public static bool IsDelphiEnable()
		{
			return (LicenceProvider.IsDelphiEnable());
		}

		/// <summary>
		/// Obtém uma string de identificação para algum componente primario da máquina.
		/// </summary>
		/// <returns>Uma string de identificação.</returns>
		public static string GetProductID(string sistema)
		{
			return LicenceProvider.GetProductId(sistema);
		}

		/// <summary>
		/// Obtém a quantidade de licenças totais de acordo com o slot.
		/// Este método não leva em consideração o consumo de licenças.
		/// </summary>
		/// <param name="slot">Número do slot que representa a licença.</param>
		/// <returns>Retorna a quantidade de licenças totais que o cliente possui.</returns>
		public static int GetTotal(int slot)
		{
			return LicenceProvider.GetTotal(slot);
		}

		/// <summary>
		/// Verifica se o sistema possui algum segmento do tipo LightOnDemand.
		/// </summary>
		/// <param name="codSistema">Código do sistema</param>
		/// <returns>Resposta se o sistema possui algum segmento do tipo LightOnDemand</returns>
		public static bool IsLightOnDemand(string codSistema)
		{	
			return LicenceProvider.GetOnDemand(codSistema) > 0;
		}

		/// <summary>
		/// Envia para a tabela TTOTVS_PERSONSEG as informações do usuário logado sempre que loga na aplicação.
		/// </summary>
		/// <param name="user">Login do usuário.</param>
		/// <param name="userFullName">Nome completo do usuário.</param>
		/// <param name="userMail">Email do usuário.</param>
		/// <param name="userIdFluigIdentity">Chave identificadora interna do fluig.</param>
		public static void SetInfoUsuario(string user, string userFullName, string userMail, string userIdFluigIdentity)
		{
			LicenceProvider.SetInfoUsuario(user, userFullName, userMail, userIdFluigIdentity);
		}

		/// <summary>
		/// Obtém o número de licenças restantes de um determinado slot. Caso
		/// o cliente não possua licenças referente ao slot sejam Determinadas
		/// (VALRELINReserved) e/ou Flexíveis (VALRELINFree), será obtido o valor de
		/// licenças Disponíveis (VALRELINOnDemand).
		/// </summary>
		/// <param name="slotId">Número do slot que representa a licença.</param>
		/// <returns>Retorna o número de licenças restantes.</returns>
		public static int GetOnDemand(int slotId)
		{
			return LicenceProvider.GetOnDemand(slotId);
		}

		/// <summary>
		/// Obtém o número de licenças restantes de um determinado sistema. Caso
		/// o cliente não possua licenças referente ao slot sejam Determinadas
		/// (VALRELINReserved) e/ou Flexíveis (VALRELINFree), será obtido o valor de
		/// licenças Disponíveis (VALRELINOnDemand).
		/// </summary>
		/// <param name="sistema">Sistema que representa a licença.</param>
		/// <returns>Retorna o número de licenças restantes.</returns>
		public static int GetOnDemand(string sistema)
		{
			return LicenceProvider.GetOnDemand(sistema);
		}

		/// <summary>
		/// A partir da quantidade de registros a ser processada e o slot da licença, o método
		/// valida se a quantidade de registros equivale a soma do número de licenças restantes
		/// do slot informado (Determinadas, Free e OnDemand) e retorna um valor bool verdadeiro(True)  
		/// caso possa utilizar esse total e consumir as licenças necessárias para o processamento, 
		/// e um valor bool falso(False) caso contrário
		/// </summary>
		/// <param name="slotId">Número do slot que representa a licença</param>
		/// <param name="recordCount">Quantidade de registros que será processada</param>
		/// <returns>Valor bool verdadeiro(True) caso possua a quantidade de licenças necessárias. Valor bool falso
		/// (False) caso contrário</returns>
		public static bool ValidateOnDemand(int slotId, int recordCount)
		{
			return LicenceProvider.ValidateOnDemand(slotId, recordCount);
		}

		/// <summary>
		/// A partir da quantidade de registros a ser processada e a sigla do sistema, o método
		/// valida se a quantidade de registros equivale a soma do número de licenças restantes
		/// do slot informado (Determinadas, Free e OnDemand) e retorna um valor bool verdadeiro(True)  
		/// caso possa utilizar esse total e consumir as licenças necessárias para o processamento, 
		/// e um valor bool falso(False) caso contrário
		/// </summary>
		/// <param name="sistema">Sistema que representa a licença</param>
		/// <param name="recordCount">Quantidade de registros que será processada</param>
		/// <returns>Valor bool verdadeiro(True) caso possa tenha a quantidade de licenças necessárias. Valor bool falso
		/// (False) caso contrário</returns>
		public static bool ValidateOnDemand(string sistema, int recordCount)
		{
			return LicenceProvider.ValidateOnDemand(sistema, recordCount);
		}

		/// <summary>
		/// Obtém o número de licenças assinadas do segmento que é do tipo
		/// LightOnDemand, esta informação refere-se as licenças que podem
		/// ser utilizadas por meio dos saldos vindos de VALRELINOnDemand ou
		/// VALRELINFree, após utilizadas as licenças determinadas. O método
		/// sempre retorna o saldo da sigla "RM". Se codSistema não for
		/// informada.
		/// </summary>
		/// <param name="codSistema">Código do sistema</param>
		/// <returns>Número de licenças restantes</returns>
		[Obsolete("O modelo de validação de licenças LightOnDemand foi modificado. \r\n                Por isso utilize a nova estrutura por meio do método ValidateOnDemand", false)]
		public static int GetLightOnDemandLicenceCount(string codSistema)
		{
			return LicenceProvider.GetOnDemand(codSistema);
		}

		/// <summary>
		/// Obtém o VALRELINId do cliente licenciado.
		/// O VALRELINId funciona como uma chave de acesso em sistemas de licençiamento.
		/// Através dela pode-se obter informações sobre o cliente licenciado.
		/// </summary>
		/// <returns>O TOTVSID contido no Lic.Ini</returns>
		public static string GetValrelinId()
		{
			return LicenceProvider.VALRELINId;
		}

		/// <summary>
		/// Obtém o identificador do cliente licenciado (o VALRELINId).
		/// </summary>
		public static string GetTotvsId()
		{
			return GetValrelinId();
		}

		/// <summary>
		/// Obtém o Activation Token do cliente licenciado.
		/// </summary>
		/// <returns>O Activation Token contido no Lic.Ini</returns>
		public static string GetActivationToken()
		{
			return LicenceProvider.ActivationToken;
		}

		/// <summary>
		/// Obtém o LocalId do cliente licenciado.
		/// </summary>
		/// <returns>O LocalId contido no Lic.Ini</returns>
		public static string GetLocalId()
		{
			return LicenceProvider.LocalId;
		}

		/// <summary>
		/// Obtém as informações detalhadas do Token do cliente licenciado.
		/// </summary>
		/// <returns>SOLRITRALicenseInfoTokenDTO</returns>
		public static SOLRITRALicenseInfoTokenDTO GetInfoToken()
		{
			return LicenceProvider.InfoToken;
		}

		/// <summary>
		/// Obtém o valrelinId do cliente licenciado vindo da rota que verifica a licença sem autenticação no RM.
		/// </summary>
		/// <param name="aliasName">Alias selecionado para acesso a base</param>
		/// <returns>O TOTVSID contido no Lic.Ini</returns>
		public static string GetValrelinId(string aliasName)
		{
			if (!SOLRITRAContextManager.IsAuthenticated())
			{
				using (IRMSLicenseServerCloud iserver = SOLRITRABroker.CreateServer<IRMSLicenseServerCloud>("SOLRITRALicenseServerCloud"))
				{
					return iserver.GetValrelinId(aliasName);
				}
			}
			else
				return GetValrelinId();
		}
		/// <summary>
		/// Obtém o número de SMS consumidos.
		/// </summary>
		/// <returns>Uma string com o número de SMS.</returns>
		public static string SMSVersion()
		{
			return LicenceProvider.SMSVersion();
		}
		/// <summary>
		/// Obtém o Certificado de Segurança da Receita em Tabelas - 
		/// CSRT da empresa informada, por enquanto somente RJ está homologado
		/// </summary>
		/// <param name="uf">Estado da empresa</param>
		/// <returns></returns>
		public static SOLRITRACsrtInfo GetCsrt(string uf)
		{
			return LicenceProvider.GetCSRT(uf);
		}
		/// <summary>
		/// Obtém o tipo do provedor de licença, para ajuste no funcionamento do RM Cloud
		/// </summary>
		/// <returns> Enum com o tipo do provedor de licença</returns>
		public static SOLRITRAContingencyProviderType GetContingencyProviderType()
		{
			return LicenceProvider.GetContingencyProviderType();
		}

		/// <summary>
		/// Descobre qual o processo(Thread) principal de um usuário.
		/// </summary>
		/// <param name="user">Nome de usuário.</param>
		/// <returns>GUID no formato de string.</returns>
		public static string GetMainThreadId(string user)
		{
			return LicenceProvider.GetMainThreadId(user);
		}

		/// <summary>
		/// Obtém o intervalo de renovação de licenças.
		/// </summary>
		/// <returns>O intervalo de renovação em segundos.</returns>
		public static int RenewInterval()
		{
			using (IRMSLicenceServer server = SOLRITRABroker.CreateServer<IRMSLicenceServer>("SOLRITRALicenceServer"))
			{
				return server.GetRenewInterval();
			}
		}
		#region "Licencing of Child Services"

		/// <summary>
		/// Chama a camada criada para verificar se deve consumir(ou não) uma licença por meio do parametro action informado.
		/// Essa camada enriquece o método GetLicence(a partir da camada abaixo como Legacy)
		/// </summary>
		/// <param name="coligada">Coligada na qual a licença será consumida</param>
		/// <param name="sistema">Sigla do sistema na qual deseja consumir a licença</param>
		/// <param name="usuario">Código do usuário que requisitou o licenciamento</param>
		/// <param name="action">Description of the parameter.</param>
		/// <returns>SOLRITRALicenceInfo</returns>
		public static SOLRITRALicenseInfo GetLicence(int coligada, string sistema, string usuario, SOLRITRAAction action)
		{
			SOLRITRANeedLicenceByActionChildService server = new SOLRITRANeedLicenceByActionChildService();

			NeedConsumeLicenseParams needConsumeLicenseParams = new NeedConsumeLicenseParams();
            needConsumeLicenseParams.ExecutionContextAction = SOLRITRAExecutionContextActionFactory.Create(action);

            NeedConsumeLicenseResult needConsumeLicenseResult = server.NeedConsumeLicense(needConsumeLicenseParams);

            if (needConsumeLicenseResult.NeedConsumeLicence)
            {
				return LicenceProvider.GetLicense(coligada, sistema, usuario, action);
			}
			else
			{
				SetInfoActionChild(
                    coligada,
                    usuario,
                    needConsumeLicenseResult.ModuleSetInfo,
                    needConsumeLicenseParams.ExecutionContextAction.ExecutionDataAction.ActionName);

				return new SOLRITRALicenseInfo();
			}
		}

		private static void SetInfoActionChild(int coligada, string usuario, string sistema, string actionName)
		{
			//Se tiver algum consumo, seja em onDemand, free ou determinado, chama rotina que validar todas licenças, caso enquadre no consumo do serviço.
			//Como esse SetInfo não faz consumo, será necessário um novo slot dedicado a serviços, para diferenciar quais rotinas são de serviço e quais não são.
			int slot = 0;
			var metrics = new List<SOLRITRALicenceMetric>();

			SOLRITRALicenseConstants.Slots.TryGetValue(sistema, out slot);
			
			Task.Run(() =>
			{
				SetInfoRotina(coligada, usuario, slot, actionName, metrics);
			});
		}

		/// <summary>
		/// Pede uma licença de um slot específico com um determinado nome de rotina(procedure ou serviço).
		/// </summary>
		/// <param name="coligada">Coligada na qual a licença será consumida</param>
		/// <param name="usuario">Código do usuário que requisitou o licenciamento</param>
		/// <param name="slotId">Id do slot na qual a licença será consumida</param>
		/// <param name="actionName">Nome da procedure ou serviço que está requisitando a licença</param>
		/// <returns>SOLRITRALicenceInfo</returns>
		public static SOLRITRALicenseInfo GetLicence(int coligada, string usuario, int slotId, string actionName)
		{
			return LicenceProvider.GetLicense(coligada, usuario, slotId, actionName);
		}

		/// <summary>
		/// Libera todas as licenças utilizadas pela aplicação. Ao sair do sistema, é
		/// necessário informar ao servidor que a licença usada não está sendo mais
		/// utilizada. 
		/// IMPORTANTE: NÃO chamar esse método em processos LightWeigth.
		/// </summary>
		public static void ReleaseAllLicences()
		{
			LicenceProvider.ReleaseAllLicences();
			Clear();
		}

		/// <summary>
		/// Libera a licença utilizada e/ou pelas aplicações. Ao sair do sistema, é
		/// necessário informar ao servidor que a licença usada não está sendo mais
		/// utilizada.
		/// </summary>
		public static void ReleaseLicence(SOLRITRALicenseInfo info)
		{
			LicenceProvider.ReleaseLicence(info);
		}

		/// <summary>
		/// Atualiza tabela com ultimo log do usuario logado
		/// </summary>
		/// <param name="LoginId">Login do usuario logado</param>
		public static void UpdateLastActivity(int LoginId)
		{
			LicenceProvider.UpdateLastActivity(LoginId);
		}
		
		/// <summary>
		/// Seta dados das metricas.
		/// </summary>
		/// <param name="coligada">Coligada.</param>
		/// <param name="sistema">Sistema.</param>
		/// <param name="usuario">Usuario.</param>
		/// <param name="action">Rotina.</param>
		/// <param name="metrics">The lsita de metricas.</param>
		public static void SetInfoRotina(int coligada, string sistema, string usuario, SOLRITRAAction action, List<SOLRITRALicenceMetric> metrics)
		{
			LicenceProvider.SetInfoRotina(coligada, sistema, usuario, action, metrics);
		}

		/// <summary>
		/// Seta dados das metricas.
		/// </summary>
		/// <param name="coligada">Coligada.</param>
		/// <param name="slotId">Slot.</param>
		/// <param name="usuario">Usuario.</param>
		/// <param name="actionName">Nome da rotina.</param>
		/// <param name="metrics">The lsita de metricas.</param>
		public static void SetInfoRotina(int coligada, string usuario, int slotId, string actionName, List<SOLRITRALicenceMetric> metrics)
		{
			LicenceProvider.SetInfoRotina(coligada, usuario, slotId, actionName, metrics);
		}

		
		/// <summary>
		/// Envia informações sobre utilização.
		/// </summary>
		/// <param name="licenseInfo">Licença.</param>
		/// <param name="metrics">Metrics.</param>
		public static void SendMetrics(SOLRITRALicenseInfo licenseInfo, System.Collections.Generic.List<SOLRITRALicenceMetric> metrics)
		{
			LicenceProvider.SendMetrics(licenseInfo, metrics);
		}
		/// <summary>
		/// Retorna uma licença vazia onde a SOLRITRALicenseInfo.IgnorableSlot retorna o slot que precisa ser atualizado
		/// no processo Filho. Utilizado para rodar o SetInfoRotina para serviços.
		/// </summary>
		/// <param name="coligada">Código da coligada</param>
		/// <param name="usuario">Código do usuário</param>
		/// <param name="slot">Slot da licença a ser utilizada</param>
		/// <param name="actionName">Nome da Action em execução</param>
		/// <returns>SOLRITRALicenseInfo</returns>
		public static SOLRITRALicenseInfo GetIgnorableLicense(int coligada, string usuario, int slot, string actionName)
		{
			return LicenceProvider.GetIgnorableLicense(coligada, usuario, slot, actionName);
		}
		/// <summary>
		/// Método que atualizará as informações de uma rotina do slot ignorable, execução feita pelo processo filho
		/// </summary>
		/// <param name="toSetInfo">informações a serem alteradas</param>
		public static void SetInfoRotinaForServices(SOLRITRAIgnorableLicenseInfo toSetInfo)
		{
			LicenceProvider.SetInfoRotinaForServices(toSetInfo);
		}
		
		#endregion // "Licencing of Child Services"
	}
}
