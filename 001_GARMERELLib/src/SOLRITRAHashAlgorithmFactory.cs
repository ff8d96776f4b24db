/*
 * Picks the hash service for a params object by its HashAlgorithm; any value other than Bcrypt
 * gets the RM service.
 */
namespace GARMEREL.Lib;

public class SOLRITRAHashAlgorithmFactory
{
    #region MÉTODOS PÚBLICOS
    public static IRMSHashAlgorithm New(SOLRITRAHashAlgorithmParams par)
    {
        // par must be the params subclass matching its algorithm, or the cast throws
        // InvalidCastException.
        if (par.HashAlgorithm == RMHashAlgorithmName.Bcrypt)
            return new SOLRITRAHashBcryptService((SOLRITRAHashBcryptParams)par);
        else if (par.HashAlgorithm == RMHashAlgorithmName.RM)
            return new SOLRITRAHashRMService((SOLRITRAHashRMParams)par);
        else
            return new SOLRITRAHashRMService((SOLRITRAHashRMParams)par);
    }
    #endregion
}
