using System.Windows.Forms;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Utils;
#if DevComp
using System.Data.SqlClient;
#endif
#if Oracle
using System.Data.OracleClient;
#endif
#if Tds
using Mono.Data.Tds;
#endif

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Módulo hospedeiro, ou seja, gerenciador de módulos servidores carregados na ação de execução
    /// </summary>	
    public enum BrokerItemType
    {
        /// <summary>
        /// Não é nada
        /// </summary>	
        NONE = 'N',
        /// <summary>
        /// Ação, Acesso a dados e mensagens, execução local ou distribuido.
        /// </summary>	
        ACTION = 'A',
        /// <summary>
        /// Formulário, Acesso a dados e mensagens execução somente local.
        /// </summary>	
        FORM = 'F',
        /// <summary>
        /// Controle de usuário, Acesso somente a mensagens, execução somente local.
        /// </summary>	
        USRCONTROL = 'U',
        /// <summary>
        /// Servidor Solritra, Acesso somente a mensagens, execução somente local, específico para servidores (web services, sockets etc).
        /// </summary>	
        SERVER = 'S',
        /// <summary>
        /// Modulo próprio de negócio, Acesso a dados e mensagens, execução somente local.
        /// </summary>	
        MODULE = 'O',
        /// <summary>
        /// Subscriber próprio de negócio.
        /// </summary>	
        SUBSCRIBER = 'B'
    }
    
    /// <summary>
    /// Tipo de modo de inicialização do serviço.
    /// </summary>	
    public enum HostRunningMode
    {
        /// <summary>
        /// EXECUTABLE.
        /// </summary>	
        EXECUTABLE,
        /// <summary>
        /// SERVICE.
        /// </summary>	
        SERVICE,
    }
    }
