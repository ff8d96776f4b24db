/*
 * Lists the program's configuration options as one enumeration, each member naming one option.
 * Most members carry a ConfigOptionsAttribute holding a description, a value type (Text, Numeric,
 * Boolean or SpecifiedValues), a default written as a string, and a side: Server, Client, Both or
 * Web. The attribute appears in two forms: four positional arguments in the order description,
 * type, default, side, or named properties Descricao, Type, DefaultValue, Side and Values,
 * sometimes mixed. Nothing here reads, parses or validates a setting; attribute metadata on enum
 * fields is only reachable through reflection, by code that looks up each member's field.
 */
using System;

namespace GARMEREL.Lib.ConfigOptions
{
	/// <summary>
	/// Every member gets an explicit number, and no two members share one, so a member's identity
	/// rests on its number and not on where it is declared. Moving a line changes nothing. Changing
	/// a number changes which option any stored or cast integer refers to. The underlying type is
	/// the default int; the largest value, 1250000, is far below int.MaxValue.
	/// </summary>
	public enum RMSCONFIGOPTIONSENUM
	{
		/// <summary>
		/// The default packs two relative directories into one Text value, separated by a
		/// semicolon, so whatever consumes it has to split on that character. Both entries use
		/// Windows backslash separators and end in a trailing backslash.
		/// </summary>
		[ConfigOptionsAttribute("Caminho onde estão as actions utilizadas no sistema", ConfigOptionsType.Text, @"..\RM.net\;..\Corpore.net\", SideOptions.Server)]
		ACTIONSPATH = 10000,

		[ConfigOptionsAttribute("Caminho onde está o alias.dat utilizado no sistema", ConfigOptionsType.Text, "", SideOptions.Server)]
		ALIASPATH = 15000,

		/// <summary>
		/// Boolean defaults are strings, written as "True" in some places and "true" or "false" in
		/// others. Boolean.Parse compares without regard to case, so both spellings give the same
		/// bool.
		/// </summary>
		[ConfigOptionsAttribute("Permite alterações nos Aliases de banco de dados pelo client.", ConfigOptionsType.Boolean, "True", SideOptions.Server)]
		ALLOWCHANGEALIASESONCLIENT = 20000,

		/// <summary>
		/// Marked Client, unlike its neighbours, so a tool that filters options by side shows it
		/// only for the client configuration.
		/// </summary>
		[ConfigOptionsAttribute("Informa se é permitido que cliente com versão diferente do servidor logue no mesmo", ConfigOptionsType.Boolean, "true", SideOptions.Client)]
		ALLOWDIFFERENTVERSIONLOGIN = 25000,

		/// <summary>
		/// The four AMQP options take 25250, 25500, 25750 and 26000, all between
		/// ALLOWDIFFERENTVERSIONLOGIN at 25000 and API_BASEURL at 28000. The wide spacing of the
		/// base numbers is what leaves room to insert members like these without renumbering
		/// anything.
		/// </summary>
		[ConfigOptionsAttribute("Indica se o serviço que instancia os consumidores de fila do canal de comunicação AMQP será habilitado no EAI", ConfigOptionsType.Boolean, "false", SideOptions.Server)]
		AMQPCONSUMERSERVICEENABLED = 25250,

		/// <summary>
		/// Numeric default "1" means a single consumer thread when the host starts unless the
		/// setting overrides it.
		/// </summary>
		[ConfigOptionsAttribute("Indica a quantidade de threads de consumidores de fila do canal de comunicação AMQP que serão instanciadas na subida do Host", ConfigOptionsType.Numeric, "1", SideOptions.Server)]
		AMQPCONSUMERSERVICETHREADS = 25500,

		/// <summary>
		/// The unit is minutes, so the default "10" means one health check of the channels every
		/// ten minutes.
		/// </summary>
		[ConfigOptionsAttribute("Indica o intervalo de tempo (em minutos) em que o serviço que instancia os consumidores de fila do canal de comunicação AMQP realizará a verificação de saúde dos canais", ConfigOptionsType.Numeric, "10", SideOptions.Server)]
		AMQPCONSUMERSERVICEHEALTHCHECKINTERVAL = 25750,

		/// <summary>
		/// The prefetch count is a number of messages; with the default "1", each consumer takes
		/// one message from the receive queue at a time.
		/// </summary>
		[ConfigOptionsAttribute("Indica a quantidade de mensagens que os consumidores de fila do canal de comunicação AMQP irão obter da fila de recebimento", ConfigOptionsType.Numeric, "1", SideOptions.Server)]
		AMQPCONSUMERSERVICEPREFETCH = 26000,

		/// <summary>
		/// API_BASEURL and HTTP_BASEURL, further down at 1020000, have the same description text
		/// but are separate members with separate numbers.
		/// </summary>
		[ConfigOptionsAttribute("Endereço URL base para ser injetado nas configurações de Apps T-Face embarcadas na MDI", ConfigOptionsType.Text, "", SideOptions.Client)]
		API_BASEURL = 28000,

		/// <summary>
		/// Server-side Text option with an empty default. It holds a hash that REST API-key
		/// authentication checks against.
		/// </summary>
		[ConfigOptionsAttribute("Armazena um hash para que o mesmo seja validado na autenticação das api's rest utilizando o Authorization API KEY ", ConfigOptionsType.Text, "", SideOptions.Server)]
		API_KEYVALUE = 29000,

		/// <summary>
		/// Numeric Client option with default "0". APPOINTMENTCHECKTIMEBEFORE, declared next, has
		/// default "15"; the two are read as separate values.
		/// </summary>
		[ConfigOptionsAttribute("Intervalo de checagem para verificação das tarefas de compromisso", ConfigOptionsType.Numeric, "0", SideOptions.Client)]
		APPOINTMENTCHECKINTERVAL = 30000,

		[ConfigOptionsAttribute("", ConfigOptionsType.Numeric, "15", SideOptions.Client)]
		APPOINTMENTCHECKTIMEBEFORE = 40000,

		/// <summary>
		/// Works together with QUERYWAITTIMETOLOG. This flag turns on logging of the statements it
		/// names to the database, and the other sets the duration threshold for slow-query logging.
		/// </summary>
		[ConfigOptionsAttribute("Habilita o salvamento dos logs de operações ilegais no banco de dados, como select * e expressões sem (nolock)", ConfigOptionsType.Boolean, "False", SideOptions.Server)]
		BADSYNTAXLOGENABLED = 50000,

		/// <summary>
		/// Marked Both, so it appears in server and client configurations alike.
		/// </summary>
		[ConfigOptionsAttribute("Define a URL base de consumo do microserviço de _broker.dat (resolução)", ConfigOptionsType.Text, "", SideOptions.Both)]
		BROKERMICROSERVICEBASEURL = 50100,

		/// <summary>
		/// The unit is seconds: the default "60" means the parameter-cache check runs against the
		/// database once a minute.
		/// </summary>
		[ConfigOptionsAttribute("Determina o intervalo de tempo (em segundos) em que o sistema verificará na base de dados se houve alteração no cache de parâmetros", ConfigOptionsType.Numeric, "60", SideOptions.Server)]
		CACHEPARAMSCHECKINTERVAL = 50500,

		/// <summary>
		/// Uses only named attribute properties. For a SpecifiedValues option the default is
		/// expected among the Values strings; here the default is the first of the two.
		/// </summary>
		[ConfigOptionsAttribute(Descricao = "Determina qual o provedor de Cache deverá ser utilizado", Values = new string[] { "SOLRITRAMemoryCacheProvider", "SOLRITRADataBaseCacheProvider" }, DefaultValue = "SOLRITRAMemoryCacheProvider", Side = SideOptions.Server, Type = ConfigOptionsType.SpecifiedValues)]
		CACHEPROVIDER = 60000,

		/// <summary>
		/// Read together with CERTIFICATEFINDTYPE. With that option's default, FindBySubjectName,
		/// this string is matched against certificate subject names in the store.
		/// </summary>
		[ConfigOptionsAttribute("Valor pelo qual o certificado de segurança será procurado no Certificate Store", ConfigOptionsType.Text, "VALRELIN", SideOptions.Server)]
		CERTIFICATEFINDVALUE = 70000,

		/// <summary>
		/// The Values strings are member names of the .NET X509FindType enumeration, so Enum.Parse
		/// into that type accepts any of them. The default, FindBySubjectName, is one of them.
		/// </summary>
		[ConfigOptionsAttribute("Campo pelo qual o certificado de segurança será procurado no Certificate Store. Este valor ajuda a encontrar o certificado correto com que a comunicação do sistema será protegida. Habilitada somente no host.", ConfigOptionsType.SpecifiedValues, "FindBySubjectName", SideOptions.Server,
			Values = new string[] { "FindByThumbprint", "FindBySubjectName", "FindBySubjectDistinguishedName", "FindByIssuerName", "FindByIssuerDistinguishedName", "FindBySerialNumber", "FindByTimeValid", "FindByTimeNotYetValid", "FindByTimeExpired", "FindByTemplateName", 
			 "FindByTemplateName", "FindByApplicationPolicy", "FindByCertificatePolicy", "FindByExtension", "FindByKeyUsage", "FindBySubjectKeyIdentifier" })]
		CERTIFICATEFINDTYPE = 80000,

		/// <summary>
		/// The eight Values strings are exactly the member names of the .NET StoreName enumeration.
		/// The default, My, is the personal store.
		/// </summary>
		[ConfigOptionsAttribute("Nome do Store onde o certificado de segurança do WCF está armazenado. Habilitada somente no host.", ConfigOptionsType.SpecifiedValues, "My", SideOptions.Server, Values = new string[] { "AddressBook", "AuthRoot", "CertificateAuthority", "Disallowed", "My", "Root", "TrustedPeople", "TrustedPublisher" })]
		CERTIFICATESTORENAME = 90000,

		/// <summary>
		/// CurrentUser and LocalMachine are the two members of the .NET StoreLocation enumeration.
		/// With CERTIFICATESTORENAME, CERTIFICATEFINDTYPE and CERTIFICATEFINDVALUE they line up
		/// with the arguments of X509Store(StoreName, StoreLocation) and
		/// X509Certificate2Collection.Find(findType, findValue, validOnly).
		/// </summary>
		[ConfigOptionsAttribute("Nome do Lugar onde a Store do certificado de segurança do WCF está localizada. Habilitado somente no host.", ConfigOptionsType.SpecifiedValues, "LocalMachine", SideOptions.Server, Values = new string[] { "CurrentUser", "LocalMachine" })]
		CERTIFICATESTORELOCATION = 100000,
		
		/// <summary>
		/// The unit is minutes. The option applies on both sides even though the description says
		/// the client starts the cleaning cycle.
		/// </summary>
		[ConfigOptionsAttribute("Tempo em minutos do ciclo de limpeza disparado pelo cliente para fechar proxies abertos", ConfigOptionsType.Numeric, "0", SideOptions.Both)]
		CLEANINGTIME = 110000,

		[ConfigOptionsAttribute("Indica se deve utilizar gerar as configurações específicas de casa sistema ", ConfigOptionsType.Boolean, "True", SideOptions.Both)]
		CONFIGAUTOGENERATE = 120000,

		/// <summary>
		/// CONFIGGLOBALADDRESS, CONFIGGLOBALAPPKEY and CONFIGGLOBALDBKEY are three Text options for
		/// both sides that share a single-space description. Only the DB key has a non-empty
		/// default, "Default".
		/// </summary>
		[ConfigOptionsAttribute(" ", ConfigOptionsType.Text, "", SideOptions.Both)]
		CONFIGGLOBALADDRESS = 121000,

		[ConfigOptionsAttribute(" ", ConfigOptionsType.Text, "", SideOptions.Both)]
		CONFIGGLOBALAPPKEY = 122000,

		[ConfigOptionsAttribute(" ", ConfigOptionsType.Text, "Default", SideOptions.Both)]
		CONFIGGLOBALDBKEY = 123000,

		/// <summary>
		/// The description names three executables, which is why the side is Both and not Server or
		/// Client alone.
		/// </summary>
		[ConfigOptionsAttribute("Caminho onde está o arquivo de configuracao utilizado pelo RM.exe/RM.Host.exe/RM.Host.Service.exe", ConfigOptionsType.Text, "", SideOptions.Both)]
		CONFIGPATH = 125000,
		
		/// <summary>
		/// An affinity mask is a bit field with one bit per processor. For example, 5 (binary 101)
		/// selects processors 0 and 2, and 3 (binary 11) selects processors 0 and 1. The value is
		/// kept as Numeric.
		/// </summary>
		[ConfigOptionsAttribute("Máscara de Afinidade para CPU", ConfigOptionsType.Numeric, "0", SideOptions.Both)]
		CPUAFFINITYMASK = 126000,

		[ConfigOptionsAttribute("indica se deve criar um dump de memória ao sair da aplicação", ConfigOptionsType.Boolean, "False", SideOptions.Client)]
		CREATEDUMPONEXIT = 127500,

		/// <summary>
		/// Text encrypted under one key cannot be decrypted under another. Every machine that uses
		/// the same database therefore needs the same value here; otherwise the stored login and
		/// connection passwords cannot be read back.
		/// </summary>
		[ConfigOptionsAttribute("Chave da criptografia do login do banco de dados (GACESSO) e das senhas de conexão, a mesma em todas as máquinas que usam o banco; vazia, a chave fixa do código", ConfigOptionsType.Text, "", SideOptions.Both)]
		CRYPTKEY = 127750,

		/// <summary>
		/// The options from here through DBMONITORENABLED use their own name as the description
		/// text, so the attribute gives no further meaning for them.
		/// </summary>
		[ConfigOptionsAttribute("DBSCOMMANDTIMEOUT", ConfigOptionsType.Numeric, "120", SideOptions.Server)]
		DBSCOMMANDTIMEOUT = 130000,

		[ConfigOptionsAttribute("DBSCONNSTREXTENSIONS", ConfigOptionsType.Text, "", SideOptions.Both)]
		DBSCONNSTREXTENSIONS = 140000,

		/// <summary>
		/// The only default in the file passed as null rather than as a string, so code reading
		/// DefaultValue for this option gets null, not text.
		/// </summary>
		[ConfigOptionsAttribute("DBSCHEMACACHEMAXSIZE", ConfigOptionsType.Numeric, null, SideOptions.Server)]
		DBSCHEMACACHEMAXSIZE = 150000,

		[ConfigOptionsAttribute("DBMONITORENABLED", ConfigOptionsType.Boolean, "False", SideOptions.Server)]
		DBMONITORENABLED = 152500,

		/// <summary>
		/// Paired with HIDEALIASSELECTOR at 1000100: the alias selector can only be hidden if this
		/// supplies the alias to use instead.
		/// </summary>
		[ConfigOptionsAttribute("Utilizado juntamente com o HideAliasSelector para definir um alias padrão", ConfigOptionsType.Text, "", SideOptions.Web)]
		DEFAULTALIAS = 155000,

		[ConfigOptionsAttribute("Banco de dados default para qualquer operação que possa vir a ser realizada antes do momento do login", ConfigOptionsType.Text, "CorporeRM", SideOptions.Both)]
		DEFAULTDB = 16000,

		/// <summary>
		/// The sense is inverted: True turns the protection off, so the default "false" keeps it
		/// on. ANTI_XSS_PROTECTION at 1180000 follows the same convention.
		/// </summary>
		[ConfigOptionsAttribute("Desabilita o HttpEndpointBehavior", ConfigOptionsType.Boolean, "false", SideOptions.Server)]
		DISABLEANTIXSSPROTECTION = 162250,

		[ConfigOptionsAttribute("DISABLESEGMENTANDMODULERESOURCE", ConfigOptionsType.Boolean, "False", SideOptions.Server)]
		DISABLESEGMENTANDMODULERESOURCE = 162375,

		/// <summary>
		/// Inverted like DISABLEANTIXSSPROTECTION: the default "false" leaves Swagger enabled.
		/// </summary>
		[ConfigOptionsAttribute("Desabilita o Swagger", ConfigOptionsType.Boolean, "false", SideOptions.Server)]
		DISABLESWAGGER = 162500,

		[ConfigOptionsAttribute("ENABLEANTIXSRFVALIDATION", ConfigOptionsType.Boolean, "False", SideOptions.Client)]
		ENABLEANTIXSRFVALIDATION = 165000,

		[ConfigOptionsAttribute("ENABLEAPPLICATIONINTENT", ConfigOptionsType.Boolean, "False", SideOptions.Client)]
		ENABLEAPPLICATIONINTENT = 165500,

		[ConfigOptionsAttribute("ENABLECHANGEISOLATIONLEVEL", ConfigOptionsType.Boolean, "True", SideOptions.Client)]
		ENABLECHANGEISOLATIONLEVEL = 166000,

		/// <summary>
		/// Despite the ENABLE prefix, this option is typed Text, not Boolean. Its value is a
		/// string, empty by default, and is not read as a bool.
		/// </summary>
		[ConfigOptionsAttribute("ENABLECONTENTSECURITYPOLICY", ConfigOptionsType.Text, "", SideOptions.Client)]
		ENABLECONTENTSECURITYPOLICY = 172500,

		[ConfigOptionsAttribute("ENABLEEXECUTIONLOG", ConfigOptionsType.Boolean, "False", SideOptions.Server)]
		ENABLEEXECUTIONLOG = 180000,

		/// <summary>
		/// Server-only, default off, so the SignalR point-to-point channel stays disabled unless
		/// configured.
		/// </summary>
		[ConfigOptionsAttribute("Habilita / Desabilita comunicação ponto a ponto via SignalR", ConfigOptionsType.Boolean, "False", SideOptions.Server)]
		ENABLEREALTIME = 185000,

		[ConfigOptionsAttribute("Habilita / Desabilita a validação de dispositivos no login", ConfigOptionsType.Boolean, "False", SideOptions.Client)]
		ENABLESECUREENROLLEDDEVICES = 187500,

		/// <summary>
		/// ENABLESECURITY and ENABLEWSSECURITY share one description, but each is its own Boolean
		/// switch with its own number.
		/// </summary>
		[ConfigOptionsAttribute("Habilita / Desabilita segurança do transporte de dados em WCF", ConfigOptionsType.Boolean, "False", SideOptions.Server)]
		ENABLESECURITY = 190000,

		[ConfigOptionsAttribute("Habilita / Desabilita segurança do transporte de dados em WCF", ConfigOptionsType.Boolean, "False", SideOptions.Server)]
		ENABLEWSSECURITY = 190250,

		[ConfigOptionsAttribute("Habilita / Desabilita a chamada a módulos Delphi", ConfigOptionsType.Boolean, "True", SideOptions.Client)]
		ENABLEDELPHIMODULES = 190500,

		[ConfigOptionsAttribute("Habilita / Desabilita a integração padrão dos cadastros com o Workflow do Fluig", ConfigOptionsType.Boolean, "False", SideOptions.Both)]
		FLUIGWORKFLOWENABLED = 191251,

		[ConfigOptionsAttribute("Habilita a coleta de dados de diagnóstico no host.", ConfigOptionsType.Boolean, "False", SideOptions.Server)]
		ENABLEHOSTDIAGNOSTICS = 192500,

		/// <summary>
		/// One of the few ENABLE switches that defaults to on ("True") on the server.
		/// </summary>
		[ConfigOptionsAttribute("Habilita os NotifyServers no host.", ConfigOptionsType.Boolean, "True", SideOptions.Server)]
		ENABLENOTIFYSERVERS = 195000,

		[ConfigOptionsAttribute("ENABLEPROCESSISOLATION", ConfigOptionsType.Boolean, "True", SideOptions.Server)]
		ENABLEPROCESSISOLATION = 197500,

		[ConfigOptionsAttribute("ENABLEMENUSERVER", ConfigOptionsType.Boolean, "True", SideOptions.Client)]
		ENABLEMENUSERVER = 198125,

		[ConfigOptionsAttribute("ENABLESQLSERVERSTATS", ConfigOptionsType.Boolean, "False", SideOptions.Client)]
		ENABLESQLSERVERSTATS = 198130,

        /// <summary>
        /// Modelled as SpecifiedValues with the list "True" and "False" rather than as Boolean. A
        /// reader therefore gets one of those two strings, and Boolean.Parse still accepts either.
        /// </summary>
        [ConfigOptionsAttribute(Descricao = "Determina se o padrão de comunicação do WCF será resiliente em relação às falhas", Values = new string[] { "True", "False" }, DefaultValue = "True", Side = SideOptions.Client, Type = ConfigOptionsType.SpecifiedValues)]
		ENABLERELIABLECONNECTION = 198500,

		[ConfigOptionsAttribute("FRAMEHTMLURL", ConfigOptionsType.Text, "", SideOptions.Web)]
		FRAMEHTMLURL = 198750,

		/// <summary>
		/// The default points the client at a host on its own machine. The description line breaks
		/// are embedded as \r\n, so any display of the text shows several lines.
		/// </summary>
		[ConfigOptionsAttribute("Informa a localização do Host. Aceita:\r\n  - IPs (Ex: 10.31.8.91)\r\n  - Nome da máquina (não recomendável pois acrescenta o overhead de ir ao DNS)", ConfigOptionsType.Text, "localhost", SideOptions.Client)]
		HOST = 200000,

		/// <summary>
		/// All, the default, is one of the three listed schemes. The others restrict HTTP services
		/// on the host to Basic or to Jwt alone.
		/// </summary>
		[ConfigOptionsAttribute(Descricao = "Tipo de autenticação utilizada pelos serviços HTTP do Host", Values = new string[] { "All", "Basic", "Jwt" }, DefaultValue = "All", Side = SideOptions.Server, Type = ConfigOptionsType.SpecifiedValues)]
		HOSTAUTHENTICATION = 210000,

		/// <summary>
		/// Numeric with default "800"; the attribute states no unit.
		/// </summary>
		[ConfigOptionsAttribute("HOSTCONNCHECKINTERVAL", ConfigOptionsType.Numeric, "800", SideOptions.Both)]
		HOSTCONNCHECKINTERVAL = 220000,
	
		[ConfigOptionsAttribute("HOSTSERVICENAME", ConfigOptionsType.Text, "rm.host.service", SideOptions.Both)]
		HOSTSERVICENAME = 230000,

		/// <summary>
		/// HTTPPORT defaults to 8051, the same number as the default of SERVICESPORT and the port
		/// inside the default SERVICESBASEURL. Each default is a separate literal, so changing one
		/// leaves the others as they are.
		/// </summary>
		[ConfigOptionsAttribute("HTTPPORT", ConfigOptionsType.Numeric, "8051", SideOptions.Both)]
		HTTPPORT = 240000,
	
		/// <summary>
		/// Typed Numeric but with an empty default string, so the default itself carries no port
		/// number.
		/// </summary>
		[ConfigOptionsAttribute("APIPORT ", ConfigOptionsType.Numeric, "", SideOptions.Server)]
		APIPORT = 241000,
	
		/// <summary>
		/// ISOLATEPROCESS and ENABLEPROCESSISOLATION at 197500 are separate Boolean server
		/// switches, both defaulting to "True".
		/// </summary>
		[ConfigOptionsAttribute("ISOLATEPROCESS", ConfigOptionsType.Boolean, "True", SideOptions.Server)]
		ISOLATEPROCESS = 242500,

		[ConfigOptionsAttribute("Informa se a aplicação está trabalhando em 3 camadas", ConfigOptionsType.Boolean, "False", SideOptions.Both)]
		JOBSERVER3CAMADAS = 245000,

		[ConfigOptionsAttribute("Define o endereço do servidor NLB de Jobs", ConfigOptionsType.Text, "", SideOptions.Server)]
		JOBSERVERNLBADDRESS = 245100,

		/// <summary>
		/// The unit is milliseconds, so the default "1000" makes each client poll the server for
		/// its job status once a second.
		/// </summary>
		[ConfigOptionsAttribute("Intervalo em que cada cliente vai ao server verificar o status da execução de seu Job (ms)", ConfigOptionsType.Numeric, "1000", SideOptions.Client)]
		JOBSTATUSTIME = 250000,

		/// <summary>
		/// Defaults to off. When on, the description has the job runner wait 30 seconds for a
		/// debugger to attach before it continues.
		/// </summary>
		[ConfigOptionsAttribute("Habilita o debug do JobRunner o qual aguardará por 30s que o processo seja atachado pelo debug antes de continuar a execução", ConfigOptionsType.Boolean, "false", SideOptions.Server)]
		JOBRUNNERDEBUG = 250200,

		/// <summary>
		/// JWTALLOWEDSCOPES, JWTAUDIENCE, JWTCERTIFICATETHUMBPRINT and JWTISSUERNAME are the
		/// token-validation inputs on the server. Only the issuer has a non-empty default.
		/// </summary>
		[ConfigOptionsAttribute("Indentificadores dos recursos expostos via serviço e que devem estar presentes no Jwt.", ConfigOptionsType.Text, "", SideOptions.Server)]
		JWTALLOWEDSCOPES = 255000,

		[ConfigOptionsAttribute("Identifica o recurso recebedor do Jwt.", ConfigOptionsType.Text, "", SideOptions.Server)]
		JWTAUDIENCE = 255200,

		/// <summary>
		/// The unit is minutes: access tokens last 5 minutes by default.
		/// </summary>
		[ConfigOptionsAttribute("Define o tempo de expiração do Token JWT em minutos.", ConfigOptionsType.Numeric, "5", SideOptions.Server)]
		JWTTOKENEXPIREMINUTES = 255300,

		/// <summary>
		/// Also in minutes. The default 1000 is 16 hours 40 minutes, so a refresh token outlives
		/// the 5-minute access token by a wide margin.
		/// </summary>
		[ConfigOptionsAttribute("Define o tempo de expiração do Refresh Token em minutos.", ConfigOptionsType.Numeric, "1000", SideOptions.Server)]
		JWTREFRESHTOKENEXPIREMINUTES = 255350,

		[ConfigOptionsAttribute("Identifica o certificado utilizado para validar a assinatura do Jwt.", ConfigOptionsType.Text, "", SideOptions.Server)]
		JWTCERTIFICATETHUMBPRINT = 255400,

		[ConfigOptionsAttribute("Identifica o fornecedor do Jwt", ConfigOptionsType.Text, "valrelin-rm-host", SideOptions.Server)]
		JWTISSUERNAME = 255600,

		/// <summary>
		/// The three KVSCache members use mixed-case names and take 255700, 255710 and 255720, so
		/// they sort just after JWTISSUERNAME at 255600.
		/// </summary>
		[ConfigOptionsAttribute("Redireciona o MemoryCache para o KVSCache", ConfigOptionsType.Boolean, "false", SideOptions.Server)]
		KVSCacheRedirectEnabled = 255700,

		[ConfigOptionsAttribute("Configuração de inicialização do KVSCache", ConfigOptionsType.Text, "", SideOptions.Server)]
		KVSCacheConfig = 255710,

		/// <summary>
		/// Typed Text, although it holds seconds. The default 604800 is 7 × 24 × 3600, which is
		/// seven days.
		/// </summary>
		[ConfigOptionsAttribute("Default timelife das chaves do KVSCache", ConfigOptionsType.Text, "604800", SideOptions.Server)]
		KVSCacheExpirySec = 255720,

		[ConfigOptionsAttribute("LDAPPROVIDER", ConfigOptionsType.Text, "", SideOptions.Both)]
		LDAPPROVIDER = 260000,

		/// <summary>
		/// A relative directory with a trailing backslash, like the first entry of ACTIONSPATH's
		/// default.
		/// </summary>
		[ConfigOptionsAttribute("Diretório onde estão as dlls da lib", ConfigOptionsType.Text, @"..\RM.net\", SideOptions.Both)]
		LIBPATH = 270000,

		[ConfigOptionsAttribute("LOADCUSTOMSLAVE", ConfigOptionsType.Boolean, "True", SideOptions.Server)]
		LOADCUSTOMSLAVE = 271000,

		/// <summary>
		/// Translation language is a server setting, while LOCALIZATIONFORMATS, which controls
		/// number formatting, is a client setting. Both default to the culture name "pt-BR", the
		/// form CultureInfo accepts.
		/// </summary>
		[ConfigOptionsAttribute("Linguagem utilizada para tradução", ConfigOptionsType.Text, "pt-BR", SideOptions.Server)]
		LOCALIZATIONLANGUAGE = 280000,
		
		[ConfigOptionsAttribute("Linguagem utilizada para formatação de numerais", ConfigOptionsType.Text, "pt-BR", SideOptions.Client)]
		LOCALIZATIONFORMATS = 282500,

		/// <summary>
		/// Numeric with default 3, the count of login attempts the name refers to. It is a Client
		/// option.
		/// </summary>
		[ConfigOptionsAttribute("LOGINTIMESFORCAPTCHA", ConfigOptionsType.Numeric, "3", SideOptions.Client)]
		LOGINTIMESFORCAPTCHA = 285000,

		[ConfigOptionsAttribute("Caminho do diretório de log", ConfigOptionsType.Text, "", SideOptions.Both)]
		LOGPATH = 290000,

		[ConfigOptionsAttribute("Indica se há necessidade de alterar o padrão de licenciamento", ConfigOptionsType.Numeric, "0", SideOptions.Both)]
		LSFOV = 300000,

		[ConfigOptionsAttribute("MAXGJOBXEXECUCAORECORDS", ConfigOptionsType.Numeric, "1000000", SideOptions.Server)]
		MAXGJOBXEXECUCAORECORDS = 305000,

		/// <summary>
		/// The unit is percent, so the default 95 means 95% of memory. The limit only has an effect
		/// when MAXMEMORYPROCESSENABLED is true, and that option defaults to "False".
		/// </summary>
		[ConfigOptionsAttribute("Indica o máximo (%) o processo pode consumir de memória ao chamar o método CheckMemoryProcess", ConfigOptionsType.Numeric, "95", SideOptions.Server)]
		MAXMEMORYPROCESS = 310000,

		[ConfigOptionsAttribute("Indica se o método CheckMemoryProcess fará efeito", ConfigOptionsType.Boolean, "False", SideOptions.Server)]
		MAXMEMORYPROCESSENABLED = 320000,

		[ConfigOptionsAttribute("MAXRECORDS", ConfigOptionsType.Numeric, "0", SideOptions.Both)]
		MAXRECORDS = 330000,

		/// <summary>
		/// A string in the "v4.8" form, not a number, so it is typed Text.
		/// </summary>
		[ConfigOptionsAttribute("METADATATARGETFRAMEWORK", ConfigOptionsType.Text, "v4.8", SideOptions.Both)]
		METADATATARGETFRAMEWORK = 340000,

		/// <summary>
		/// Per the description, the license server expects at least one notification every 3
		/// minutes. The default of 3 notifications per cycle gives spare notifications in case some
		/// are lost or delayed. The description asks for a higher number on worse networks.
		/// </summary>
		[ConfigOptionsAttribute("Número de notificações que o ERP fará no Licence Server a cada ciclo dele.\r\n    O Licence Server exige que a cada intervalo de 3 minutos, pelo menos uma notificação seja feita pelo cliente. Contudo, por problemas\r\n    de rede algumas notificações podem se perder ou atrasar. Devido a isto mais notificações podem ser configuradas. Quanto pior a rede,\r\n    maior deve ser o número de notificações.", ConfigOptionsType.Numeric, "3", SideOptions.Server)]
		NOTIFICATIONSPERLICENCESERVERCICLE = 350000,

		/// <summary>
		/// Carries no ConfigOptionsAttribute, so a reflection lookup of the attribute on this field
		/// finds nothing. TESTING at 510000 is the same.
		/// </summary>
		OPENCOVERPATH = 359000,

		/// <summary>
		/// ORACLELANGUAGE and OracleLanguage at 1090000 offer the same two Values and the same
		/// default.
		/// </summary>
		[ConfigOptionsAttribute("Campo que define o idioma padrão do Oracle.", ConfigOptionsType.SpecifiedValues, "pt-BR", SideOptions.Server, Values = new string[] { "pt-BR", "en-US" })]
		ORACLELANGUAGE = 359500,

		[ConfigOptionsAttribute("Indica se a checagem de update do SmartClient deve ser otimizada. Atualiza somente em casos de mudança no RM.Version ou caso existam arquivos do server inexistentes no client.", ConfigOptionsType.Boolean, "True", SideOptions.Client)]
		OPTIMIZEDCHECKUPDATE = 359750,

		[ConfigOptionsAttribute("Tag utilizada para mostrar o tempo gasto para abrir/editar/gravar dados. \r\n    Indicado usar quando o cliente reclamar de performance, coletando os dados para análise. \r\n    Ex: Com a TAG ativada nos arquivos configs (rm.exe.config, rmlabore.exe.config e etc) o sistema exibirá uma tela mostrando \r\n    o tempo gasto em operações gerais como abertura de uma tela de visão", ConfigOptionsType.Boolean, "False", SideOptions.Both)]
		PERFORMANCELOGENABLED = 360000,

		/// <summary>
		/// PORT defaults to 8050, and TCPPORT (typed Text, not Numeric) has the same default
		/// string.
		/// </summary>
		[ConfigOptionsAttribute("Informa em que porta Host e Client se comunicarão.", ConfigOptionsType.Numeric, "8050", SideOptions.Both)]
		PORT = 370000,

		/// <summary>
		/// The default is 60, while the description's own example uses 120. Setting this option is
		/// what enables logging of queries that exceed the threshold.
		/// </summary>
		[ConfigOptionsAttribute("QueryWaitTimeLog trabalha em conjunto com BadSyntaxLogEnabled. \r\n    Ao incluir BadSyntaxLogEnabled nos arquivos CONFIG, o sistema passa a gravar operações ilegais (select * from XXX) no banco de dados.\r\n    Ao incluir nos configs a tag add key “QueryWaitTimeLog” value = “120”, o sistema passará a gravar operações que superem um determinado tempo.", ConfigOptionsType.Numeric, "60", SideOptions.Server)]
		QUERYWAITTIMETOLOG = 390000,

		[ConfigOptionsAttribute("Indica se o host descarregará a memoria não utilizada", ConfigOptionsType.Boolean, "False", SideOptions.Both)]
		RELEASEMEMORYENABLED = 392500,

		/// <summary>
		/// The unit is minutes and the default is "0". RELEASEMEMORYENABLED, which defaults to
		/// "False", is the switch that turns the release on.
		/// </summary>
		[ConfigOptionsAttribute("Indica de quanto em quanto tempo (em minutos) o host descarregará a memoria não utilizada", ConfigOptionsType.Numeric, "0", SideOptions.Server)]
		RELEASEMEMORYMINUTES = 395000,

		/// <summary>
		/// The default is 20; the attribute states no unit for how often latency to the hosts is
		/// measured.
		/// </summary>
		[ConfigOptionsAttribute("Indica de quanto em quanto tempo a aplicação MDI mede a latência com os hosts", ConfigOptionsType.Numeric, "20", SideOptions.Client)]
		RELOADSERVERSTIME = 400000,

		[ConfigOptionsAttribute("Indica se deverá fazer Assembly.LoadFrom( local ou http )", ConfigOptionsType.Boolean, "False", SideOptions.Both)]
		REMOTELOAD = 410000,

		/// <summary>
		/// SECURITYEXTCACHEMAXSIZE and SECURITYCACHESIZE at 1040000 both default to 10000. Likewise
		/// USESECURITYEXTCACHE and USESECURITYCACHE both default to "True".
		/// </summary>
		[ConfigOptionsAttribute("SECURITYEXTCACHEMAXSIZE", ConfigOptionsType.Numeric, "10000", SideOptions.Both)]
		SECURITYEXTCACHEMAXSIZE = 420000,

		/// <summary>
		/// SELFHOSTED and USEEXTERNALHOST at 580000 are separate Client Booleans. By default
		/// SELFHOSTED is off and USEEXTERNALHOST is on.
		/// </summary>
		[ConfigOptionsAttribute("Informa se a aplicação starta automaticamente o host caso ele não esteja iniciado", ConfigOptionsType.Boolean, "False", SideOptions.Client)]
		SELFHOSTED = 430000,

		[ConfigOptionsAttribute("SERVERSPATH", ConfigOptionsType.Text, "", SideOptions.Both)]
		SERVERSPATH = 440000,
		
		[ConfigOptionsAttribute("SERVERURL", ConfigOptionsType.Text, "", SideOptions.Both)]
		SERVERURL = 450000,
		
		[ConfigOptionsAttribute("SERVICEALIAS", ConfigOptionsType.Text, "", SideOptions.Client)]
		SERVICEALIAS = 460000,
		
		[ConfigOptionsAttribute("SERVICEPASSWORD", ConfigOptionsType.Text, "", SideOptions.Both)]
		SERVICEPASSWORD = 470000,
		
		[ConfigOptionsAttribute("SERVICEUSER", ConfigOptionsType.Text, "", SideOptions.Both)]
		SERVICEUSER = 480000,

		[ConfigOptionsAttribute("SHOWDELPHIREPORTS", ConfigOptionsType.Boolean, "false", SideOptions.Both)]
		SHOWDELPHIREPORTS = 490000,

		[ConfigOptionsAttribute("SKIPCONTROLCOLUMNS", ConfigOptionsType.Boolean, "False", SideOptions.Both)]
		SKIPCONTROLCOLUMNS = 500000,

		[ConfigOptionsAttribute("SLAVEHOST", ConfigOptionsType.Boolean, "False", SideOptions.Server)]
		SLAVEHOST = 502500,

		[ConfigOptionsAttribute("SUBDOMAINMASK", ConfigOptionsType.Text, "", SideOptions.Server)]
		SUBDOMAINMASK = 503000,

		/// <summary>
		/// Typed Text, unlike PORT and HTTPPORT, so the port is held as a string.
		/// </summary>
		[ConfigOptionsAttribute("Porta utilizada pela comunicação WCF com o protocolo TCP", ConfigOptionsType.Text, "8050", SideOptions.Both)]
		TCPPORT = 505000,

		/// <summary>
		/// Like OPENCOVERPATH, it has no attribute, so it has no description, type, default or side
		/// to reflect on.
		/// </summary>
		TESTING = 510000,

		/// <summary>
		/// TGMGROUPFORTCP, TGMGROUPFORHTTP and TGMGROUPFORAPI pair with the TCPPORT, HTTPPORT and
		/// APIPORT options. TGMADDRESS at 691600 gives the address they register with.
		/// </summary>
		[ConfigOptionsAttribute("Nome do Grupo do TGM para Proxy da porta TCP do Host", ConfigOptionsType.Text, "", SideOptions.Server)]
		TGMGROUPFORTCP = 511250,

		[ConfigOptionsAttribute("Nome do Grupo do TGM para Proxy da porta Http do Host", ConfigOptionsType.Text, "", SideOptions.Server)]
		TGMGROUPFORHTTP = 512500,

		[ConfigOptionsAttribute("Nome do Grupo do TGM para Proxy da porta de API do Host", ConfigOptionsType.Text, "", SideOptions.Server)]
		TGMGROUPFORAPI = 513750,

		[ConfigOptionsAttribute("Timeout para requisições oAuth", ConfigOptionsType.Text, "3000000", SideOptions.Server)]
		TIMEOUTOAUTH = 515000,

		[ConfigOptionsAttribute("URL utilizada pelo cliente para se comunicar com o VALRELIN Update", ConfigOptionsType.Text, "", SideOptions.Client)]
		TOTVSUPDATEURL = 520000,
		
		/// <summary>
		/// TRACECONSOLE, TRACEDEFAULT, TRACEEVENTVIEWER and TRACEFILE are independent Boolean flags
		/// for both sides, all defaulting to "False", so any combination of trace targets can be
		/// enabled.
		/// </summary>
		[ConfigOptionsAttribute("TRACECONSOLE", ConfigOptionsType.Boolean, "False", SideOptions.Both)]
		TRACECONSOLE = 530000,

		[ConfigOptionsAttribute("TRACEDEFAULT", ConfigOptionsType.Boolean, "False", SideOptions.Both)]
		TRACEDEFAULT = 540000,

		[ConfigOptionsAttribute("TRACEEVENTVIEWER", ConfigOptionsType.Boolean, "False", SideOptions.Both)]
		TRACEEVENTVIEWER = 550000,
		
		[ConfigOptionsAttribute("TRACEFILE", ConfigOptionsType.Boolean, "False", SideOptions.Both)]
		TRACEFILE = 560000,

		[ConfigOptionsAttribute("Ativa o trace das requisições enviadas para o Fluig Identity", ConfigOptionsType.Boolean, "False", SideOptions.Server)]
		TRACEFLUIGIDENTITY = 562500,

		[ConfigOptionsAttribute("Ativa o trace de Fórmula Visual", ConfigOptionsType.Boolean, "False", SideOptions.Both)]
		TRACEWORKFLOW = 563750,

		[ConfigOptionsAttribute("Ativa o trace do Cache", ConfigOptionsType.Boolean, "False", SideOptions.Both)]
		TRACECACHE = 563800,

		[ConfigOptionsAttribute("Trace do Licence Server", ConfigOptionsType.Boolean, "false", SideOptions.Both)]
		TRACELS = 565000,

		/// <summary>
		/// A single Boolean picks between two formats: True means XML, and the default False means
		/// JSON.
		/// </summary>
		[ConfigOptionsAttribute("Indica se o broker será gerado e comsumido em formato XML, caso contrário JSON", ConfigOptionsType.Boolean, "False", SideOptions.Both)]
		USEBROKERXML = 566000,

		[ConfigOptionsAttribute("USEDBSCHEMACACHE", ConfigOptionsType.Boolean, "True", SideOptions.Both)]
		USEDBSCHEMACACHE = 570000,

		[ConfigOptionsAttribute("Informa se a aplicação trabalhará com um host interno ou com um executável separado", ConfigOptionsType.Boolean, "True", SideOptions.Client)]
		USEEXTERNALHOST = 580000,
		
		[ConfigOptionsAttribute("USEHOSTCLIENT", ConfigOptionsType.Text, "", SideOptions.Both)]
		USEHOSTCLIENT = 590000,

		[ConfigOptionsAttribute("USESECURITYEXTCACHE", ConfigOptionsType.Boolean, "True", SideOptions.Both)]
		USESECURITYEXTCACHE = 62000,

        /// <summary>
        /// The default TCP is one of the four listed protocol names.
        /// </summary>
        [ConfigOptionsAttribute("Protocolo utilizado pela comunicação WCF (NamedPipe / HTTP / TCP / Todos)", ConfigOptionsType.SpecifiedValues, "TCP", SideOptions.Both, Values = new string[] { "NamedPipe", "HTTP", "TCP", "Todos" })]
        WCFPROTOCOL = 63000,

		[ConfigOptionsAttribute("Habilita/Desabilita a execução do workflow", ConfigOptionsType.SpecifiedValues, "false", SideOptions.Both)]
		WORKFLOWENABLED = 640000,

		/// <summary>
		/// The default is a bare file name, so it resolves relative to whatever directory the
		/// consumer uses.
		/// </summary>
		[ConfigOptionsAttribute("Caminho do arquivo xml de contém as querys sqls.", ConfigOptionsType.Text, "sql_ora.xml", SideOptions.Server)]
		SQLQUERYSFILE = 650000,

		/// <summary>
		/// The default URL is built from the defaults of SERVICESHOSTNAME and SERVICESPORT,
		/// localhost and 8051. Changing either of those does not update this string.
		/// </summary>
		[ConfigOptionsAttribute("Determina a URL Base completa para os serviços expostos pelo RM.Host.", ConfigOptionsType.Text, "http://localhost:8051", SideOptions.Server)]
		SERVICESBASEURL = 659500,

		[ConfigOptionsAttribute("Determina o host para os serviços expostos pelo RM.Host.", ConfigOptionsType.Text, "localhost", SideOptions.Server)]
		SERVICESHOSTNAME = 660000,

		[ConfigOptionsAttribute("Determina a porta para os serviços expostos pelo RM.Host.", ConfigOptionsType.Text, "8051", SideOptions.Server)]
		SERVICESPORT = 662500,

		[ConfigOptionsAttribute("Endereço URL do Snowden, antigo Critical Log.", ConfigOptionsType.Text, "https://logcollector.example", SideOptions.Server)]
		SNOWDENADDRESS = 665000,

		[ConfigOptionsAttribute("Inidica se o envio de log para o Snowden está habilitado", ConfigOptionsType.Boolean, "True", SideOptions.Server)]
		SNOWDENENABLED = 667500,

		[ConfigOptionsAttribute("Determina deve remover as tags WS-Policy do WSDL dos serviços.", ConfigOptionsType.Boolean, "False", SideOptions.Server)]
		REMOVEWSPOLICY = 670000,
		[ConfigOptionsAttribute("Habilita/Desabilita a utilização da biblioteca Devart para conexão com Oracle", ConfigOptionsType.SpecifiedValues, "true", SideOptions.Server)]
		USEDEVART = 680000,

		[ConfigOptionsAttribute("Habilita/Desabilita o modo Direct da biblioteca Devart para conexão com Oracle", ConfigOptionsType.SpecifiedValues, "true", SideOptions.Server)]
		USEDEVARTDIRECT = 685000,

		[ConfigOptionsAttribute("Habilita/Desabilita a utilização do cache local no cliente RM", ConfigOptionsType.SpecifiedValues, "false", SideOptions.Client)]
		USELOCALCLIENTCACHE = 690000,

        [ConfigOptionsAttribute("Habilita/Desabilita a utilização forçada do cache automático de parâmetros", ConfigOptionsType.SpecifiedValues, "false", SideOptions.Server)]
		USEFORCEDAUTOMATICPARAMCACHE = 690001,

        [ConfigOptionsAttribute("Habilita/Desabilita a utilização do cache de Lookup", ConfigOptionsType.SpecifiedValues, "false", SideOptions.Client)]
		USELOOKUPCACHE = 690002,

		[ConfigOptionsAttribute("Habilita/Desabilita o log de chamadas WCF no cliente", ConfigOptionsType.SpecifiedValues, "false", SideOptions.Client)]
		LOGWCFCALLS = 690003,

		/// <summary>
		/// UPDATECACHEPATH through UPDATEENDTIME describe the update server. The start and end
		/// times are typed Text, so the attribute enforces no time format.
		/// </summary>
		[ConfigOptionsAttribute("Caminho de rede que armazena o cache dos arquivos baixados pelo VALRELIN Update", ConfigOptionsType.Text, "", SideOptions.Both)]
		UPDATECACHEPATH = 690500,

		[ConfigOptionsAttribute("Habilita/Desabilita o servidor de atualização", ConfigOptionsType.SpecifiedValues, "false", SideOptions.Server)]
		UPDATESERVERENABLED = 691000,

		[ConfigOptionsAttribute("Endereço:Porta do servidor de atualização", ConfigOptionsType.Text, "", SideOptions.Both)]
		UPDATESERVER = 691100,

		[ConfigOptionsAttribute("Habilita/Desabilita o log de atualização", ConfigOptionsType.SpecifiedValues, "false", SideOptions.Both)]
		UPDATELOGENABLED = 691200,

		[ConfigOptionsAttribute("Horário para iniciar a busca por atualizações no Servidor de Atualização", ConfigOptionsType.Text, "", SideOptions.Both)]
		UPDATESTARTTIME = 691300,

		[ConfigOptionsAttribute("Horário para finalizar a busca por atualizações no Servidor de Atualização", ConfigOptionsType.Text, "", SideOptions.Both)]
		UPDATEENDTIME = 691400,
		
		[ConfigOptionsAttribute("Indica se deve atualizar a data de último acesso do usuário via WebService", ConfigOptionsType.SpecifiedValues, "false", SideOptions.Server)]
		UPDATEDATAULTIMOACESSO = 691500,

		[ConfigOptionsAttribute("Indica o host e a porta do TGM para registro do Host", ConfigOptionsType.Text, "", SideOptions.Server)]
		TGMADDRESS = 691600,

		/// <summary>
		/// Inverted like the other DISABLE options: the default "false" leaves WCF compression on.
		/// </summary>
		[ConfigOptionsAttribute("Desabilita compressão de dados em WCF", ConfigOptionsType.Boolean, "false", SideOptions.Server)]
   		DISABLECOMPRESSION = 691700,

		[ConfigOptionsAttribute("Determina se deve checar a assinatura das DLL's", ConfigOptionsType.Boolean, "false", SideOptions.Server)]
		ALLOWASSEMBLYSIGNCHECK = 691800,

		[ConfigOptionsAttribute("Habilita usar path tenanciado no SOLRITRAFileServerModule", ConfigOptionsType.Boolean, "false", SideOptions.Server)]
		TENANTPATHENABLED = 691900,

		/// <summary>
		/// FILESERVERPATH at 692000 and fileServerPath at 1230000 differ only in case. C#
		/// identifiers are case-sensitive, so they are two members with distinct numbers.
		/// </summary>
		[ConfigOptionsAttribute("Caminho do diretório onde os arquivos serão armazenados no servidor", ConfigOptionsType.Text, "", SideOptions.Server)]
		FILESERVERPATH = 692000,

		[ConfigOptionsAttribute("Motor de execução de fórmula visual", ConfigOptionsType.Text, "", SideOptions.Server)]
		WORKFLOWENGINE = 693000,

		/// <summary>
		/// The range from 1000000 to 1000310 groups browser-portal options, stepped by 10. All are
		/// marked Web except RECOMMENDEDMAXLATENCY.
		/// </summary>
		[ConfigOptionsAttribute("Página para onde a aplicação deve ser redirecionada após o usuário pressionar o botão sair. \r\n                      Deixe em branco para que o usuário seja redirecionado para a página de Login", ConfigOptionsType.Text, "", SideOptions.Web)]
		AFTERLOGOUTPAGE = 1000000,

		[ConfigOptionsAttribute("indica se pode autenticar anonimo no (RSS) - AnonymousRSSChannelEnabled", ConfigOptionsType.Boolean, "false", SideOptions.Web)]
		ANONYMOUSRSSCHANNELENABLED = 1000010,

		[ConfigOptionsAttribute("Configurações de Mestre Detalhe\r\n\t\t\t                Ao salvar a edição de uma entidade, \r\n\t\t\t                esta irá atualizar a janela com a listagem das entidades.\r\n\t\t\t                EX.: Ao salvar uma notícia em sua edição, a listagem de notícias será atualizada com as novas atualizações.", ConfigOptionsType.Boolean, "true", SideOptions.Web)]
		AUTOREFRESHMASTER = 1000020,

		[ConfigOptionsAttribute("CONTACTADDRESS", ConfigOptionsType.Text, "", SideOptions.Web)]
		CONTACTADDRESS = 1000030,

		[ConfigOptionsAttribute("Parâmetros restritos do sistema - ELEncryptKey", ConfigOptionsType.Text, "<EL_ENCRYPT_KEY>", SideOptions.Web)]
		ELENCRYPTKEY = 1000040,

		[ConfigOptionsAttribute("Parâmetros restritos do sistema - ELUrl", ConfigOptionsType.Text, "/PortalCorporeRM/Login.aspx?AutoLogin=EXTERNALCONTEXTLOGIN&amp;CustomUrl=Frames.aspx", SideOptions.Web)]
		ELURL = 1000050,

		[ConfigOptionsAttribute("Configurações do link \"Fale Conosco\":\r\n\t\t                 Ativa ou desativa o fale conosco.;\r\n\t\t                 Em ContactAddress é definido o endereço que será enviado o e-mail. Caso este parâmetro esteja vazio \r\n\t\t\t               o e-mail é enviado para o responsável pela localidade.", ConfigOptionsType.Boolean, "true", SideOptions.Web)]
		ENABLECALLUS = 1000060,

		[ConfigOptionsAttribute("ENABLEEMPTYTEXT", ConfigOptionsType.Boolean, "true", SideOptions.Web)]
		ENABLEEMPTYTEXT = 1000070,

		/// <summary>
		/// The accepted words Window, Modal and Alert appear only in the description. The option is
		/// typed Text with no Values list, so nothing here restricts it to them.
		/// </summary>
		[ConfigOptionsAttribute("Define a forma como será exibido a janela de erros da aplicação. Valores possíveis: \r\n\t\t\t               Window - Exibe o erro na mesma janela\r\n\t\t\t               Modal - Exibe o erro em uma pequena janela sobreposta à janela principal\r\n\t\t                 Alert - Exibe apenas a mensagem principal do erro em um alerta do navegador", ConfigOptionsType.Text, "Modal", SideOptions.Web)]
		ERRORMESSAGEMODE = 1000080,

		[ConfigOptionsAttribute("Versão Gecko(Mozilla Firefox) que é suportada pela aplicação", ConfigOptionsType.Text, "1.8.0.1", SideOptions.Web)]
		GECKOSUPPORTEDVERSION = 1000090,

		[ConfigOptionsAttribute("Configurações de Seleção de Alias\r\n\t\t\t                Indica se o seletor de alias estará visível para o usuário.\r\n                      Deve ser utilizado juntamente com o DefaultAlias", ConfigOptionsType.Boolean, "true", SideOptions.Web)]
		HIDEALIASSELECTOR = 1000100,

		[ConfigOptionsAttribute("Versão do navegador Internet Explorer que a aplicação suporta", ConfigOptionsType.Text, "6.0", SideOptions.Web)]
		IESUPPORTEDVERSION = 1000110,

		[ConfigOptionsAttribute("LiApiKey", ConfigOptionsType.Text, "<LI_API_KEY>", SideOptions.Web)]
		LIAPIKEY = 1000120,

		/// <summary>
		/// Like ERRORMESSAGEMODE, the choices Default and Modal are only described, not listed in
		/// Values.
		/// </summary>
		[ConfigOptionsAttribute("Indica como deve ser exibido as mensagens e confirmaçoes. valores possíveis: \r\n\t\t\t                Default - É exibido na aba de alertas, e confirmações são exibidas em uma janela padrão do navegador\r\n\t\t\t                Modal - Exibe alertas e confirmações em formato de Popup", ConfigOptionsType.Text, "Modal", SideOptions.Web)]
		LIBMESSAGEMODE = 1000130,

		[ConfigOptionsAttribute("LiSecretKey", ConfigOptionsType.Text, "<LI_SECRET_KEY>", SideOptions.Web)]
		LISECRETKEY = 1000140,

		[ConfigOptionsAttribute("Valor que informa se deve carregar o primeiro item do menu ao fazer login da aplicação", ConfigOptionsType.Boolean, "false", SideOptions.Web)]
		LOADDEFAULTMENUONLOGIN = 1000150,

		[ConfigOptionsAttribute("Informa se o link para a cotação está visível na página de login", ConfigOptionsType.Boolean, "true", SideOptions.Web)]
		LOGINCOTACAOVISIBLE = 1000160,

		[ConfigOptionsAttribute("Informa se o link para o currículo está visível na página de login", ConfigOptionsType.Boolean, "true", SideOptions.Web)]
		LOGINCURRICULOVISIBLE = 1000170,

		[ConfigOptionsAttribute("Informa se o link para o executor está visível na página de login", ConfigOptionsType.Boolean, "true", SideOptions.Web)]
		LOGINEXECUTORVISIBLE = 1000180,

		[ConfigOptionsAttribute("Informa se o link para o forum está visível na página de login", ConfigOptionsType.Boolean, "true", SideOptions.Web)]
		LOGINFORUMVISIBLE = 1000190,

		[ConfigOptionsAttribute("Informa se o link para Pesquisar acervo está visível na página de login", ConfigOptionsType.Boolean, "true", SideOptions.Web)]
		LOGINPESQUISAACERVOVISIBLE = 1000200,

		[ConfigOptionsAttribute("Informa se o link para o processo seletivo está visível na página de login", ConfigOptionsType.Boolean, "true", SideOptions.Web)]
		LOGINPROCSELETIVOVISIBLE = 1000210,

		[ConfigOptionsAttribute("Informa se o link para o Certificador de Relatórios está visível na página de login", ConfigOptionsType.Boolean, "true", SideOptions.Web)]
		LOGINREPORTSCERTIFICATEVISIBLE = 1000220,

		[ConfigOptionsAttribute("Chave de autenticação do serviço de redirecionamento MS Live SSO ", ConfigOptionsType.Text, "<LIVE_SSO_KEY>", SideOptions.Web)]
		PASSLVESEC = 1000230,

		[ConfigOptionsAttribute("Caminho onde serão salvos os arquivos de personalização do Portal", ConfigOptionsType.Text, @"C:\CorporeRM\Corpore.Net\App_Data", SideOptions.Web)]
		PATHSAVEPERSONALIZATIONPORTAL = 1000240,

		/// <summary>
		/// Takes 1000245, between PATHSAVEPERSONALIZATIONPORTAL at 1000240 and RECOVERPASSSENDER at
		/// 1000250, using the gap left by stepping this range in tens. It is the only Server option
		/// in the range.
		/// </summary>
		[ConfigOptionsAttribute("Valor máximo de latência configurado para uma boa experência de uso", ConfigOptionsType.Numeric, "50", SideOptions.Server)]
		RECOMMENDEDMAXLATENCY = 1000245,

		[ConfigOptionsAttribute("Informa quem será o remetente do e-mail do recurso \"Esqueceu sua senha\"\r\n          - Use User para o próprio usuário ser o remetente, utilizando as configurações de e-mail da coligada 0\r\n          - Use Company para a ultima coligada que o usuário logou ser o remetente do e-mail.\r\n          - Use System para o sistema como remetente e utilizar os parâmetros da coligada 0.\r\n          - Use Custom para utilizar o e-mail configurado no parâmetro RecoverPassSenderMail como remetente e utlizar as configurações da coligada 0.\r\n          OBS.: o padrão será User caso não seja configurado.", ConfigOptionsType.Text, "company", SideOptions.Web)]
		RECOVERPASSSENDER = 1000250,

		[ConfigOptionsAttribute(@"Informa o e-mail que enviará os e-mails do recurso ""Esqueceu sua senha"" ", ConfigOptionsType.Text, "", SideOptions.Web)]
		RECOVERPASSSENDERMAIL = 1000260,

		[ConfigOptionsAttribute("Informa se o serviço de mensagens dentro dos controles está ativo. \r\n\t\t                  Visualizamos as mensagens dentro de seletores de filtro, na caixa do localizar, etc.-->\r\n                      <!--Informa se o controle \"Esqueceu sua senha\" estará visivel na página de login.", ConfigOptionsType.Boolean, "true", SideOptions.Web)]
		RECOVERPASSVISIBLE = 1000270,

		/// <summary>
		/// The unit is seconds: the default "5" checks the scheduling status every five seconds.
		/// The option is typed Text.
		/// </summary>
		[ConfigOptionsAttribute("Configurações de verificação de conclusão de agendamento de relatório\r\n\t\t\t\t             Parâmetro indíca a frequência em segundos que sistema verificará o status da operação de aguradar agendamento.", ConfigOptionsType.Text, "5", SideOptions.Web)]
		REPORTCHECKERREFRESHTIME = 1000280,

		[ConfigOptionsAttribute("Indica se o login utiliza SSL (certificado se segurança). \r\n\t\t\tsugere-se marcar no IIS para os arquivos Login.aspx e Login.aspx.cs em \r\n\t\t\tpropriedades -> Segurança do Arquivo -> Comunicações de segurança -> Editar\r\n\t\t\tmarcar a opção : Exigir canal Seguro(SSL)\r\n\t\t\tConfigurar Default.htm para redirecionar para o login com caminho o completo usando https://\r\n\t\t\tex: https://nome_do_site/Login.aspx\r\n\t\t\tOBS.: Serviço necessita de um certificado que deve ser adquirido por uma empresa especializada.", ConfigOptionsType.Boolean, "false", SideOptions.Web)]
		SAFELOGIN = 1000290,

		[ConfigOptionsAttribute("Configurações da página de Erro", ConfigOptionsType.Boolean, "false", SideOptions.Web)]
		STACKTRACEVISIBLE = 1000300,

		/// <summary>
		/// The description lists 10, 20, 30, 50 and 100, but the option is Text without a Values
		/// list, so other numbers are not rejected here. The default 100 is the largest listed
		/// size.
		/// </summary>
		[ConfigOptionsAttribute("Configuração de Paginação na visão\r\n\t\t                  Valores possíveis: 10,20,30,50,100 \r\n\t\t                  O valor definido neste parâmetro só será válido até o usuário selecionar um novo valor \r\n\t\t                  no seletor de números de registros por página, que está localizado nas visões das entidades.", ConfigOptionsType.Text, "100", SideOptions.Web)]
		VIEWPAGESIZE = 1000310,

		[ConfigOptionsAttribute("Indica qual é o servidor da telemetria", ConfigOptionsType.Text, "", SideOptions.Both)]
		TELEMETRYSERVER = 1000320,

		[ConfigOptionsAttribute("Indica o tipo de log da telemetria", ConfigOptionsType.Text, "Performance", SideOptions.Both)]
		TELEMETRYCAPTUREMODE = 1000330,

		/// <summary>
		/// From here on, numbers step by 10000 from 1010000 up to IMPORT_WITH_RELEASE_CORPORE at
		/// 1250000.
		/// </summary>
		[ConfigOptionsAttribute("Indica se os NPS do produto devem ser exibidos", ConfigOptionsType.Boolean, "true", SideOptions.Both)]
		NPSENABLED = 1010000,
		
		[ConfigOptionsAttribute("Endereço URL base para ser injetado nas configurações de Apps T-Face embarcadas na MDI", ConfigOptionsType.Text, "", SideOptions.Client)]
		HTTP_BASEURL = 1020000,

		[ConfigOptionsAttribute("Indica se deve permitir SOMENTE a importação de objetos do BOOK da VALRELIN", ConfigOptionsType.Boolean, "false", SideOptions.Server)]
		ALLOWONLYBOOKEDMANAGEMENTOBJECTS = 1030000,

		[ConfigOptionsAttribute("Tamanho máximo do cache de segurança estendida (filtros de segurança já montados)", ConfigOptionsType.Numeric, "10000", SideOptions.Both)]
		SECURITYCACHESIZE = 1040000,

		[ConfigOptionsAttribute("Indica se o cache de segurança estendida (filtros de segurança já montados) deve ser utilizado", ConfigOptionsType.Boolean, "True", SideOptions.Both)]
		USESECURITYCACHE = 1050000,

		/// <summary>
		/// Several members from here reuse earlier names in mixed case, such as QueryWaitTimeToLog
		/// beside QUERYWAITTIMETOLOG and UseDevart beside USEDEVART. Because identifiers are
		/// case-sensitive, each is a distinct member with its own number and attribute. The
		/// attributes can differ: here the unit is stated as seconds.
		/// </summary>
		[ConfigOptionsAttribute("Tempo (em segundos) a partir do qual uma consulta é gravada no log de consultas demoradas", ConfigOptionsType.Numeric, "60", SideOptions.Server)]
		QueryWaitTimeToLog = 1060000,

		/// <summary>
		/// UseDevart and UseDevartDirect are typed Boolean, while USEDEVART and USEDEVARTDIRECT
		/// above are typed SpecifiedValues with the same defaults.
		/// </summary>
		[ConfigOptionsAttribute("Habilita/Desabilita a utilização da biblioteca Devart para conexão com Oracle", ConfigOptionsType.Boolean, "true", SideOptions.Server)]
		UseDevart = 1070000,

		[ConfigOptionsAttribute("Habilita/Desabilita o modo Direct da biblioteca Devart para conexão com Oracle", ConfigOptionsType.Boolean, "true", SideOptions.Server)]
		UseDevartDirect = 1080000,

		[ConfigOptionsAttribute("Idioma das mensagens do Oracle", ConfigOptionsType.SpecifiedValues, "pt-BR", SideOptions.Server, Values = new string[] { "pt-BR", "en-US" })]
		OracleLanguage = 1090000,

		[ConfigOptionsAttribute("Indica se o cache de schema das consultas (somente Oracle) deve ser utilizado", ConfigOptionsType.Boolean, "True", SideOptions.Both)]
		UseDbSchemaCache = 1100000,

		[ConfigOptionsAttribute("Extensões acrescentadas a todas as strings de conexão com o banco de dados", ConfigOptionsType.Text, "", SideOptions.Both)]
		DefaultConnectionStringExtensions = 1110000,

		[ConfigOptionsAttribute("Indica se as conexões com o SQL Server devem usar ApplicationIntent=ReadOnly", ConfigOptionsType.Boolean, "False", SideOptions.Both)]
		UseApplicationIntentReadOnly = 1120000,

		[ConfigOptionsAttribute("Indica se o nível de isolamento das transações pode ser alterado", ConfigOptionsType.Boolean, "True", SideOptions.Both)]
		EnableChangeIsolationLevel = 1130000,

		/// <summary>
		/// The unit is seconds and the side is Both. DBSCOMMANDTIMEOUT, which also defaults to 120,
		/// is Server only and states no unit.
		/// </summary>
		[ConfigOptionsAttribute("Tempo limite (em segundos) dos comandos executados no banco de dados", ConfigOptionsType.Numeric, "120", SideOptions.Both)]
		DbTimeOut = 1140000,

		[ConfigOptionsAttribute("Quantidade máxima de itens do cache de schema das consultas (0 usa o padrão do banco de dados)", ConfigOptionsType.Numeric, "0", SideOptions.Both)]
		TamanhoCacheSchema = 1150000,

		[ConfigOptionsAttribute("Indica se as colunas de controle (RECCREATEDBY, RECMODIFIEDON...) não devem ser preenchidas", ConfigOptionsType.Boolean, "False", SideOptions.Both)]
		SkipControlColumns = 1160000,

		[ConfigOptionsAttribute("Indica se o serviço de monitoramento do banco de dados (somente Oracle) deve ser executado no Host", ConfigOptionsType.Boolean, "False", SideOptions.Server)]
		DBMONITOR_USAR_SERVICO = 1170000,

		[ConfigOptionsAttribute("Desabilita a proteção AntiXSS (HttpOperationBehavior) nas operações HTTP do Host", ConfigOptionsType.Boolean, "false", SideOptions.Server)]
		ANTI_XSS_PROTECTION = 1180000,

		[ConfigOptionsAttribute("Diretório raiz dos logs de processos (vazio usa o diretório da aplicação)", ConfigOptionsType.Text, "", SideOptions.Server)]
		IDLoggingProcessFolderLocation = 1190000,

		[ConfigOptionsAttribute("Permite que os servidores que pedem conexão somente leitura usem ApplicationIntent=ReadOnly", ConfigOptionsType.Boolean, "False", SideOptions.Server)]
		OPT_CLIENT_ENABLE_READ_ONLY_CONNECTION = 1200000,

		[ConfigOptionsAttribute("Habilita/Desabilita a utilização forçada do cache automático de parâmetros", ConfigOptionsType.Boolean, "false", SideOptions.Server)]
		UseForcedAutomaticCache = 1210000,

		/// <summary>
		/// An assembly-qualified type name takes the form "Namespace.TypeName, AssemblyName", the
		/// format Type.GetType accepts.
		/// </summary>
		[ConfigOptionsAttribute("Tipo (nome qualificado pelo assembly) do provedor LDAP utilizado na importação automática de usuários", ConfigOptionsType.Text, "", SideOptions.Server)]
		CONFIGOPTION_SERVER_IMPORTAUTOMATICADELDAP_PROVIDER = 1220000,

		[ConfigOptionsAttribute("Caminho do diretório onde os arquivos serão armazenados no servidor (vazio usa o diretório Arquivos da aplicação)", ConfigOptionsType.Text, "", SideOptions.Server)]
		fileServerPath = 1230000,

		[ConfigOptionsAttribute("Caminho das actions do cliente inspecionadas na criação do broker", ConfigOptionsType.Text, "", SideOptions.Server)]
		ACTIONS_PATH = 1240000,

		/// <summary>
		/// Last and highest-numbered member. A new member after it needs a number above 1250000 to
		/// keep this range rising.
		/// </summary>
		[ConfigOptionsAttribute("Indica que a importação de objetos acompanha a atualização do Corpore: somente objetos gerenciais são importados", ConfigOptionsType.Boolean, "false", SideOptions.Server)]
		IMPORT_WITH_RELEASE_CORPORE = 1250000,
    }
}
