/*
 * Creates hash parameters for a named algorithm, or infers the algorithm from a stored hash and
 * lets the matching params class parse it.
 */
namespace GARMEREL.Lib;

public class SOLRITRAHashAlgorithmParamsFactory
{
    #region MÉTODOS PÚBLICOS
    public static SOLRITRAHashAlgorithmParams New(string hash)
    {
        RMHashAlgorithmName algoritmo = DiscoveryAlgorithm(hash);
        return New(algoritmo, hash);
    }
    /// <summary>
    /// Values other than Bcrypt and RM fall through to a plain base params object.
    /// </summary>
    public static SOLRITRAHashAlgorithmParams New(RMHashAlgorithmName algoritmo, string? hash = null)
    {
        SOLRITRAHashAlgorithmParams parametros = new SOLRITRAHashAlgorithmParams();

        if (algoritmo == RMHashAlgorithmName.Bcrypt)
            parametros = new SOLRITRAHashBcryptParams(hash);
        else if (algoritmo == RMHashAlgorithmName.RM)
            parametros = new SOLRITRAHashRMParams(hash);

        return parametros;
    }
    public static RMHashAlgorithmName DiscoveryAlgorithm(string hash)
    {
        // Null or eight characters means RM, whose codes are eight letters; otherwise 'bcrypt' in
        // any case, as in an HA=Bcrypt segment, selects Bcrypt.
        if (hash == null || hash.Length == 8)
            return RMHashAlgorithmName.RM;
        else if (hash.ToLower().Contains("bcrypt"))
            return RMHashAlgorithmName.Bcrypt;
        else
            return RMHashAlgorithmName.RM;
    }
    #endregion
}
