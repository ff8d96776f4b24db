using GARMEREL.Lib.Criptografia;

namespace GARMEREL.Lib;

/// <summary>
/// Criptografia por chave de código: com a chave secreta dos parâmetros, se informada; sem ela, com a chave da instalação
/// (a mesma do login do banco de dados, <see cref="SOLRITRACriptografia.EncryptCorporeLogin"/>).
/// </summary>
public class SOLRITRACryptKeyCodeService : IRMSCryptService
{
    #region MÉTODOS PRIVADO DE INSTÂNCIA
    private readonly SOLRITRACryptParams _Parameters;
    private readonly SOLRITRACriptografia _Criptografia = new SOLRITRACriptografia();
    #endregion

    #region MÉTODOS PÚBLICOS
    public SOLRITRACryptKeyCodeService(SOLRITRACryptParams parameters)
    {
        _Parameters = parameters;
    }

    public string Encrypt(string text)
    {
        if (UseFixedKey)
            return _Criptografia.EncryptCorporeLogin(text);
        return _Criptografia.Encripty(text, _Parameters.SecretKey);
    }

    public string Decrypt(string text)
    {
        if (UseFixedKey)
            return _Criptografia.DecryptCorporeLogin(text);
        return _Criptografia.Decrypt(text, _Parameters.SecretKey);
    }
    #endregion

    #region MÉTODOS PRIVADOS
    private bool UseFixedKey
    {
        get { return _Parameters == null || string.IsNullOrEmpty(_Parameters.SecretKey); }
    }
    #endregion
}
