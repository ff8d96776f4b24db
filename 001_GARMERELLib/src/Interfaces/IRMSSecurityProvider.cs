/*
 * Applies row security to a DataTable for a codColigada and codUsuario, or builds the matching
 * security expression instead.
 */
using System.Data;

namespace GARMEREL.Lib.Interfaces
{
    public interface IRMSSecurityProvider
    {
        void ApplySecurity(DataTable table, int codColigada, string codUsuario);

        string GetSecurityExpression(string result, DataTable table, int codColigada, int codFilial, string codUsuario, params object[] parameters);
    }
}
