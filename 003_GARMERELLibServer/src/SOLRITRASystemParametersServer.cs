/*
 * Exposes system parameter reads, writes and cache clearing as server calls. Each public method
 * calls InitServer first, then creates a SOLRITRASystemParamsManager module with CreateModule,
 * forwards its arguments unchanged and disposes the module when the call returns. The
 * nine-argument GetParameter overload with a type is the only exception: it delegates to the
 * ten-argument overload, which does the same steps. This class keeps no state of its own between
 * calls.
 */
using System;
using System.Collections.Generic;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
    [SOLRITRAServerInfo("", "")]
    public class SOLRITRASystemParametersServer : SOLRITRAServer, IRMSSystemParametersServer
    {
        /// <summary>
        /// The trailing false is passed as the manager's last flag, matching how the typed overload
        /// below fills readOnly.
        /// </summary>
        public SOLRITRASystemParameterBase GetParameter(SystemParameters parameter, string code, SystemSourceParameters source, string sourceDescription, string description, object value, bool encripted, bool hidden)
        {
            InitServer();

            // The using block disposes the module even when the forwarded call throws; the result
            // is taken before disposal and returned to the caller.
            using (SOLRITRASystemParamsManager module = this.CreateModule<SOLRITRASystemParamsManager>())
            {
                return module.GetParameter(parameter, code, source, sourceDescription, description, value, encripted, hidden, false);
            }
        }

        /// <summary>
        /// Delegates with readOnly set to false, so InitServer and module creation happen only
        /// once, inside the ten-argument overload.
        /// </summary>
        public SOLRITRASystemParameterBase GetParameter(SystemParameters parameter, Type type, string code, SystemSourceParameters source, string sourceDescription, string description, object value, bool encripted, bool hidden)
        {
            return GetParameter(parameter, type, code, source, sourceDescription, description, value, encripted, hidden, false);
        }

        /// <summary>
        /// Takes the same arguments as the ten-argument GetParameter but calls the manager's cached
        /// lookup instead.
        /// </summary>
        public SOLRITRASystemParameterBase GetCachedParameter(SystemParameters parameter, Type type, string code, SystemSourceParameters source, string sourceDescription, string description, object value, bool encripted, bool hidden, bool readOnly)
        {
            InitServer();

            using (SOLRITRASystemParamsManager module = this.CreateModule<SOLRITRASystemParamsManager>())
            {
                return module.GetCachedParameter(parameter, type, code, source, sourceDescription, description, value, encripted, hidden, readOnly);
            }
        }

        public SOLRITRASystemParameterBase GetParameter(SystemParameters parameter, Type type, string code, SystemSourceParameters source, string sourceDescription, string description, object value, bool encripted, bool hidden, bool readOnly)
        {
            InitServer();

            using (SOLRITRASystemParamsManager module = this.CreateModule<SOLRITRASystemParamsManager>())
            {
                return module.GetParameter(parameter, type, code, source, sourceDescription, description, value, encripted, hidden, readOnly);
            }
        }

        public SOLRITRASystemParameterBase GetCachedParameter(SystemParameters parameter)
        {
            InitServer();

            using (SOLRITRASystemParamsManager module = this.CreateModule<SOLRITRASystemParamsManager>())
            {
                return module.GetCachedParameter(parameter);
            }
        }

        public SOLRITRASystemParameterBase GetParameter(SystemParameters parameter)
        {
            InitServer();

            using (SOLRITRASystemParamsManager module = this.CreateModule<SOLRITRASystemParamsManager>())
            {
                return module.GetParameter(parameter);
            }
        }

        /// <summary>
        /// Returns the manager's list as is, without copying or filtering.
        /// </summary>
        public List<KeyValuePair<SystemParameters, SOLRITRASystemParameterBase>> GetAllParameters()
        {
            InitServer();

            using (SOLRITRASystemParamsManager module = this.CreateModule<SOLRITRASystemParamsManager>())
            {
                return module.GetAllParameters();
            }
        }

        /// <summary>
        /// Setting a parameter goes through a fresh module, just like reading one.
        /// </summary>
        public void SetParameter(SystemParameters parameter, object value)
        {
            InitServer();

            using (SOLRITRASystemParamsManager module = this.CreateModule<SOLRITRASystemParamsManager>())
            {
                module.SetParameter(parameter, value);
            }
        }

        /// <summary>
        /// Forwarded to a newly created module like every other call; this class holds no cache of
        /// its own.
        /// </summary>
        public void ClearCache()
        {
            InitServer();

            using (SOLRITRASystemParamsManager module = this.CreateModule<SOLRITRASystemParamsManager>())
            {
                module.ClearCache();
            }
        }
    }
}
