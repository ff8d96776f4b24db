/*
 * Base class for business modules. It exposes the module's database services as an eligible
 * transaction, and it builds a field-level security module through the broker that shares this
 * module's DBS and progress.
 */
using System;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Server.Properties;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.TargetLog;
using GARMEREL.Lib.Server.FieldLevelSecurity;
using Castle.DynamicProxy;
namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Classe basica para todos os módulos que implementam Logica de Negocios
    /// </summary>
    public class SOLRITRAModule : SOLRITRAObject, IRMSModule, IDisposable, IRMSDataConsumer
    {
        /// <summary>
        /// Reading returns the current DBS. Assigning accepts only a DbServices instance; anything
        /// else, including null, throws NotSupportedException.
        /// </summary>
        public IRMSEligibleTransaction EligibleTransaction { get { return DBS; } set { if (value is DbServices) { DBS = (IDbServices)value; } else { throw new NotSupportedException("Valor deve ser um DbServices"); } } }

        protected IRMSFieldLevelSecurityModule _fieldLevelSecurityModule = null;
        public IRMSFieldLevelSecurityModule FieldLevelSecurityModule
        {
            get
            {
                // Built on first read and reused by later reads.
                if (_fieldLevelSecurityModule == null)
                    _fieldLevelSecurityModule = this.CreateModule<IRMSFieldLevelSecurityModule>("SOLRITRAFieldLevelSecurityModule");
                return _fieldLevelSecurityModule;
            }
        }
    }
}
