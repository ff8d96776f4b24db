/*
 * Reports whether CRM integration is switched on. It prepares the server, builds a
 * system-parameter manager over the server's database services and reads the Boolean parameter
 * USA_CRM_INTEGRATION.
 */
using System;
using System.Runtime.Serialization;
using GARMEREL.Lib.Server.Properties;

namespace GARMEREL.Lib.Server.CRM
{
    [DataContract(Namespace = @"http://www.valrelin.com/")]
    [SOLRITRAServerInfo("", "")]
    public class RMSCRMCheckUseIntegrationServer : SOLRITRAServer, IRMSCRMCheckUseIntegration
    {
        public Boolean UseCRMIntegration()
        {
            this.InitServer();
            SOLRITRASystemParamsManager sysManager = new SOLRITRASystemParamsManager(this.DBS);
            // If GetParameter returns an object that is not a SOLRITRASystemParameter<Boolean>,
            // the as cast gives null and reading Value below throws.
            SOLRITRASystemParameter<Boolean> useCRMIntegration = sysManager.GetParameter<Boolean>(
                SystemParameters.USA_CRM_INTEGRATION,
                Resources.SLibDescriptionUsarFluxoDeAtendimento,
                SystemSourceParameters.LIBRARY,
                Resources.SLibCaptionUsarFluxoDeAtendimento,
                Resources.SLibDescriptionUsarFluxoDeAtendimento,
                false) as SOLRITRASystemParameter<Boolean>;


            return useCRMIntegration.Value;
        }
    }
}
