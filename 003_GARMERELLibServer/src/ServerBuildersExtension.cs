/*
 * Exposes auto-increment, numerator and server log creation as extension methods on the fluent
 * factory. Each call constructs a new builder and returns what its GetInstance produces.
 */
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
    public class SOLRITRAAutoIncBaseBuilder : IDefaultBuilder<IRMSAutoInc>
    {
        public IRMSAutoInc GetInstance(IDbServices dbServices, bool sharedConnection)
        {
            // The shared-connection flag is passed unchanged to the base auto-increment factory.
            return SOLRITRAAutoIncBase.CreateSOLRITRAAutoIncBase(dbServices, sharedConnection);
        }
    }

    public class SOLRITRAAutoIncBuilder : IDefaultBuilder<IRMSAutoInc>
    {
        /// <summary>
        /// Unlike the base builder, this one takes no shared-connection flag and builds from the
        /// database services alone.
        /// </summary>
        public IRMSAutoInc GetInstance(IDbServices dbServices)
        {
            return SOLRITRAAutoInc.CreateSOLRITRAAutoInc(dbServices);
        }
    }

    public static class ServerBuildersExtension
    {
        public static IRMSAutoInc SOLRITRAAutoInc(this SOLRITRAFluentFactory fac, IDbServices dbs)
        {
            return new SOLRITRAAutoIncBuilder().GetInstance(dbs);
        }
        public static IRMSAutoInc SOLRITRAAutoIncBase(this SOLRITRAFluentFactory fac, IDbServices dbs, bool sharedConnection)
        {
            return new SOLRITRAAutoIncBaseBuilder().GetInstance(dbs, sharedConnection);
        }
        public static IRMSAutoInc SOLRITRANumerator(this SOLRITRAFluentFactory fac, IDbServices dbs)
        {
            return new SOLRITRANumeratorBuilder().GetInstance(dbs);
        }
        /// <summary>
        /// This overload builds the log from database services and process params.
        /// </summary>
        public static IRMSServerLog SOLRITRAServerLog(this SOLRITRAFluentFactory fac, IDbServices dbs, SOLRITRAParamsProc @params)
        {            
            return new SOLRITRAServerLogBuilder().GetInstance(dbs, @params);
        }

        /// <summary>
        /// This overload builds the log from process and execution identifiers instead of database
        /// services and params.
        /// </summary>
        public static IRMSServerLog SOLRITRAServerLog(this SOLRITRAFluentFactory fac, string processId, string executionId)
        {   
           return new SOLRITRAServerLogBuilder().GetInstance(processId, executionId);
        }
    }
}
