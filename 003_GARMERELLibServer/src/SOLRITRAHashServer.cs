/*
 * Exposes hash upgrade and algorithm selection as server calls. Each call runs InitServer, creates
 * the hash module by name, delegates to it and disposes it when the using block ends, so no module
 * outlives a single request.
 */
using GARMEREL.Lib.Data;
using GARMEREL.Lib.SmartX;
using GARMEREL.Lib.Utils;
using System.Windows.Forms;
using System.Data;
using System.Data.Common;
using System.ServiceModel;
using GARMEREL.Lib.SmartX.Intf;
using GARMEREL.Lib.Server.Properties;
using GARMEREL.Lib.Constants;

namespace GARMEREL.Lib.Server
{
    [SOLRITRAServerInfo()]
    public class SOLRITRAHashServer : SOLRITRAServer, IRMSHashServer
    {       
        #region Construtores

        public SOLRITRAHashServer()
            : base()
        {

        }
        #endregion

        public bool UpdateHash(DataRow row, string password)
        {
            this.InitServer();
            using (IRMSHashModule hashModule = this.GetHashModule())
            {
                return hashModule.UpdateHash(row, password);
            }
        }

        private IRMSHashModule GetHashModule()
        {
            // The string names the class whose CreateModule result supplies the actual hash logic.
            return this.CreateModule<IRMSHashModule>("SOLRITRAHashModule");
        }

        public bool UseNewHash()
        {
            this.InitServer();
            using (IRMSHashModule hashModule = this.GetHashModule())
            {
                return hashModule.UseNewHash();
            }
        }


    }
}
