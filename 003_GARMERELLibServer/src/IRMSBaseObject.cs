using System;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// interface Base dos Objetos do SOLRITRA Server.
    /// </summary>
    public interface IRMSBaseObject : System.IDisposable
	{
        /// <summary>
        /// Objeto com os recursos de comunicações com os bancos de dados.
        /// </summary>
        IDbServices DBS { get; set; }
        /// <summary>
        /// Objeto para exibição de progresso de algoritmos pesados do sistema conforme regra da aplicação.
        /// </summary>
        IRMSExecProgress ExecProgress { get; set; }

    }
}
