/*
 * Builds an IRMSCryptService from parameters; both branches create SOLRITRACryptKeyCodeService, so
 * every CryptType value gets that service.
 */
namespace GARMEREL.Lib;

public class SOLRITRACryptFactory
{
    #region MÉTODOS PÚBLICOS
    public static IRMSCryptService New(SOLRITRACryptParams par )
    {
        if(par.CryptType == CryptType.KeyCodeFixed)
            return new SOLRITRACryptKeyCodeService(par);
        else
            return new SOLRITRACryptKeyCodeService(par);
    }
    #endregion
}
