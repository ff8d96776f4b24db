using System.ServiceModel;

namespace GARMEREL.Lib.Interfaces.Server
{
    public interface IRMSAutoIncModule
    {
        /// <summary>
        /// Obtém o próximo valor da Autoincrement passado por parametro; com newValue false, o valor atual, sem incrementar
        /// </summary>
        int GetAutoIncValue(string codSistema, int codColigada, string codAutoInc, bool newValue);
    }
}
