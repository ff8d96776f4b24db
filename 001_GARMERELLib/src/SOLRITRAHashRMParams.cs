/*
 * RM settings: fixed version 1.0 and the given hash, which may be null.
 */
namespace GARMEREL.Lib;

public class SOLRITRAHashRMParams : SOLRITRAHashAlgorithmParams
{
    #region MÉTODOS PÚBLICOS
    public SOLRITRAHashRMParams(string? hash = null)
    {
        HashAlgorithm = RMHashAlgorithmName.RM;
        Version = "1.0";
        Hash = hash;
    }
    #endregion
}
