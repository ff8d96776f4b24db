using System.Collections.Generic;
using System.Linq;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.SmartX.Intf;
using GARMEREL.Lib.SmartX;
using GARMEREL.Lib.SmartX.Intf.Parameters;

namespace GARMEREL.Lib.Server
{
	/// <summary>
	/// Implementação da interface <see cref="IRMSSmartXServer"/>
	/// </summary>
	[SOLRITRAServerInfo(typeof(Properties.Resources), "SLibSmartXServer", SOLRITRAServer.INSTANCEMODE_SINGLESTANDARD)]
	public class SOLRITRASmartXServer : SOLRITRAServer, IRMSSmartXServer
    {
		/// <summary>
		/// Retorna lista de todos os gatilhos SmartX que podem ser vinculados a uma regra monitorada por workflow
		/// </summary>
		/// <returns></returns>
		public SOLRITRAWorkflowTrigger[] GetTriggers()
        {
            InitServer();

			using (ISXStorageModule storageModule = CreateModule<ISXStorageModule>("SXStorageModule"))
			{
				IReadOnlyList<SXEventDescriptorPar> smartxEvents = storageModule.GetSmartxEvents();
				IEnumerable<SOLRITRAWorkflowTrigger> triggers = smartxEvents.Select(s => new SOLRITRAWorkflowTrigger(s.Name, s.Description));
				return triggers.ToArray();
			}
		}

		/// <summary>
		/// Retorna lista de todos os modelos SmartX
		/// </summary>
		public IEnumerable<SOLRITRASmartXWorkflowModels> GetModels()
        {
            IEnumerable<SXModelInfoPar> smartModels;
            IEnumerable<GARMEREL.Lib.SmartX.SOLRITRASmartXWorkflowModels> models;

			using (ISXStorageModule storageModule = CreateModule<ISXStorageModule>("SXStorageModule"))
			{
				smartModels = storageModule.GetSmartXModels();

				models = smartModels.Select(s => new GARMEREL.Lib.SmartX.SOLRITRASmartXWorkflowModels(s.ModelName, s.ModelDescription,
					s.AssemblyName, s.FullClassName, s.ClassName));
			}

            return models;
		}
	}
}
