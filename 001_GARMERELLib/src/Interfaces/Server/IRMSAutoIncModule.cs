using System.ServiceModel;

namespace GARMEREL.Lib.Interfaces.Server
{
    public interface IRMSAutoIncModule
    {
        /// <summary>
        /// Obtém o próximo valor da Autoincrement passado por parametro
        /// </summary>
        int GetAutoIncValue(string codSistema, int codColigada, string codAutoInc, bool newValue);
    }
}
