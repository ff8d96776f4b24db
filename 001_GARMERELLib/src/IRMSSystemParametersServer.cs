using System;
using System.ServiceModel;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Servidor dos parâmetros de sistema do host (tabela GPARAMETROSSISTEMA), usado por <see cref="SOLRITRASystemParameter{T}"/>.
    /// </summary>
    [ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public interface IRMSSystemParametersServer : IRMSServer
    {
        /// <summary>
        /// Lê o parâmetro pelo cache do servidor. Se não existir na tabela, cria-o com o valor padrão informado.
        /// </summary>
        [OperationContract(Name = "GetCachedParameterWithDefault")]
        SOLRITRASystemParameterBase GetCachedParameter(SystemParameters parameter, Type type, string code, SystemSourceParameters source, string sourceDescription, string description, object value, bool encripted, bool hidden, bool readOnly);

        /// <summary>
        /// Lê o parâmetro da tabela. Se não existir, cria-o com o valor padrão informado.
        /// </summary>
        [OperationContract(Name = "GetParameterWithDefault")]
        SOLRITRASystemParameterBase GetParameter(SystemParameters parameter, Type type, string code, SystemSourceParameters source, string sourceDescription, string description, object value, bool encripted, bool hidden, bool readOnly);

        /// <summary>
        /// Lê o parâmetro pelo cache do servidor; nulo se não existir na tabela.
        /// </summary>
        [OperationContract]
        SOLRITRASystemParameterBase GetCachedParameter(SystemParameters parameter);

        /// <summary>
        /// Lê o parâmetro da tabela; nulo se não existir.
        /// </summary>
        [OperationContract]
        SOLRITRASystemParameterBase GetParameter(SystemParameters parameter);

        /// <summary>
        /// Grava o valor de um parâmetro que já existe na tabela.
        /// </summary>
        [OperationContract]
        void SetParameter(SystemParameters parameter, object value);
    }
}
