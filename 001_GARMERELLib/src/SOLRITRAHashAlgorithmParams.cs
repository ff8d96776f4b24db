/*
 * Base settings for hash services: algorithm, format version and stored hash string.
 */
namespace GARMEREL.Lib;

public class SOLRITRAHashAlgorithmParams
{
    #region PROPRIEDADES
    public RMHashAlgorithmName HashAlgorithm { get; set; }
    public string Version { get; set; }
    public string Hash { get; set; }
    #endregion
}
