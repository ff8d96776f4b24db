using System;
using System.ServiceModel;

namespace GARMEREL.Lib.ImpExp
{
	#region Enum de modo de exportação
	public enum ExportMode 
	{
		LocalDisk = 0,
		ValrelinShare = 1,
		All = 2,
		EXPORT_NEW = 3,
		EXPORT_EDIT = 4
	}
	#endregion

    #region Interface do servidor de exportação
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSImpExpExportProcServer : IRMSServer, IDisposable
    {
        #region OperationContracts
        /// <summary>
        /// Retorna o CPNJ da empresa requisitada pelo codigo da coligada.
        /// </summary>
        /// <returns>Retorna a string do cnpj.</returns>
        [OperationContract]
        string GetCNPJ(int codColigada);

        /// <summary>
        /// Método para exportar os dados.
        /// </summary>
        [OperationContract]        
        void Export(ref SOLRITRAParamsProc Params);
        #endregion OperationContracts
    }
    #endregion
}
