/*
 * Notify executor bound to one alias. Execute registers that alias's tenant id through a new
 * SOLRITRAMultiTenantServer and ignores its item argument.
 */
using System;

namespace GARMEREL.Lib.Server
{
    public class SOLRITRAMultiTenantExecutor : SOLRITRANotifyServerExecutor
    {
        private string AliasName { get; set; }

        public SOLRITRAMultiTenantExecutor(string aliasName)
            : base(aliasName, 1, 1d)
        {
            AliasName = aliasName;
        }


        public override void Execute(Object item)
        {
            using (var server = new SOLRITRAMultiTenantServer())
            {
                server.RegisterTenant(AliasName);
            }
        }
    }
}
