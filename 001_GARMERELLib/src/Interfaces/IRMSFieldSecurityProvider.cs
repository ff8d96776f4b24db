using System.Collections.Generic;

namespace GARMEREL.Lib.Interfaces
{
    public interface IRMSFieldSecurityProvider
    {
        /// <summary>
        /// Retorna uma lista "Tabela.Coluna" que não tem acesso de visualização.
        /// </summary>
        IEnumerable<string> GetDeniedViewItems();

        /// <summary>
        /// Retorna se tem ou não acesso à visualizar a coluna.
        /// </summary>
        bool HasViewAccess(string tableName, string columnName);
    }
}
