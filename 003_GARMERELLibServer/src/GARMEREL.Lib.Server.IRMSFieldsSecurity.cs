using System.Data;
using GARMEREL.Lib;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Interface para aplicação de segurança de campos.
    /// </summary>
    public interface IRMSFieldsSecurity
    {
        /// <summary>
        /// Aplica a segurança de campos no dataset.
        /// </summary>
        /// <param name="dataset">DataSet.</param>
        /// <param name="secContext">Contexto de segurança.</param>
        void ApplySecurity(DataSet dataset, SecurityContext secContext);
    }
}
