/*
 * Carries the crypt type and optional secret key that SOLRITRACryptFactory.New receives.
 */
namespace GARMEREL.Lib;

public class SOLRITRACryptParams
{
    public CryptType CryptType { get; set; }
    public string SecretKey { get; set; }

    public SOLRITRACryptParams(CryptType cryptType, string? secretKey = null)
    {
        CryptType = cryptType;
        SecretKey = secretKey;
    }
}
