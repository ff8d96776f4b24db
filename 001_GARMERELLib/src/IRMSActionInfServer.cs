/*
 * Service contract that loads the detail entries of one action for a company, system and user.
 */
using System.ServiceModel;
using System.Collections.Generic;

namespace GARMEREL.Lib
{
	[ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
	public interface IRMSActionInfServer:IRMSServer
	{
		[OperationContract]
		List<SOLRITRAActionInf> LoadDetailActions(int codColigada, string codSistema, string codUsuario, string idAction);
	}
}
