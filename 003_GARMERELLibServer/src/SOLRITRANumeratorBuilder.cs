using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Cria o numerador: um AutoInc (GAUTOINC) que usa a conexão e a transação de quem o pede, de modo que
    /// um número só é consumido quando a transação do chamador é confirmada (sem saltos na numeração).
    /// </summary>
    public class SOLRITRANumeratorBuilder : IDefaultBuilder<IRMSAutoInc>
    {
        public IRMSAutoInc GetInstance(IDbServices dbServices)
        {
            return SOLRITRAAutoIncBase.CreateSOLRITRAAutoIncBase(dbServices, true);
        }
    }
}
