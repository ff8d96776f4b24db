/*
 * Hashes and verifies passwords with BCrypt.Net's enhanced API, which pre-hashes the text with the
 * configured SHA variant before bcrypt. GenerateHash stores the bcrypt result together with every
 * params property as a '#'-separated mnemonic string, and VerifyHash takes the bcrypt part back
 * out of its final segment. The SHA type comes from the params given at construction, so
 * verification needs params parsed from the same stored string.
 */
using BCrypt.Net;
using System.Text;

namespace GARMEREL.Lib;

public class SOLRITRAHashBcryptService : IRMSHashAlgorithm
{
    #region MÉTODOS PRIVADO DE INSTÂNCIA
    private SOLRITRAHashBcryptParams _Parameters;
    #endregion

    #region MÉTODOS PÚBLICOS
    public SOLRITRAHashBcryptService(SOLRITRAHashBcryptParams parameters)
    {
        _Parameters = parameters;
    }
    public string GenerateHash(string text)
    {
        string hash = BCrypt.Net.BCrypt.EnhancedHashPassword(text, _Parameters.WorkFactor, MapHashTypeBcrypt(_Parameters.HashType));
        return PhcFormat(hash);
    }
    /// <summary>
    /// Writes one '#KEY=value' segment per public property, inherited ones included, in the order
    /// reflection returns them; the Hash property gets the fresh bcrypt string instead of its own
    /// value.
    /// </summary>
    private string PhcFormat(string hahs)
    {
        //variaveis do método
        string prop = string.Empty;

        //Realizo a persistência da classe
        foreach (System.Reflection.PropertyInfo info in _Parameters.GetType().GetProperties())
            prop = prop + "#" + PropertyNameToMenmonico(info.Name) + "=" + (info.Name == "Hash" || info.Name == "H" ? hahs : info.GetValue(_Parameters))?.ToString();

        return prop;
    }
    /// <summary>
    /// Names outside the seven known properties also map to H.
    /// </summary>
    private string PropertyNameToMenmonico(string propertyName)
    {
        switch (propertyName)
        {
            case "Version":
                return "V";
            case "Pepper":
                return "P";
            case "PepperType":
                return "PT";
            case "WorkFactor":
                return "WF";
            case "HashType":
                return "HT";
            case "HashAlgorithm":
                return "HA";
            case "Hash":
                return "H";
            default:
                return "H";

        }

    }
    public bool VerifyHash(string text, string hash)
    {
        string hashComp = GetHashByPhc(hash);

        return BCrypt.Net.BCrypt.EnhancedVerify(text, hashComp, MapHashTypeBcrypt(_Parameters.HashType));
    }
    /// <summary>
    /// Only the last segment is read, so the H or Hash segment must come last; either prefix is
    /// stripped, and a string without '#' is treated as one segment.
    /// </summary>
    private string GetHashByPhc(string hash)
    {
        //Camuflar o algoritimo para aceitar tanto o Hash quanto H
        string[] campos = hash.Split('#');
        if (campos[campos.Length - 1].ToString().Contains("Hash="))
            return campos[campos.Length - 1].ToString().Replace("Hash=", "");
        else
            return campos[campos.Length - 1].ToString().Replace("H=", "");
    }
    /// <summary>
    /// Unrecognized values fall back to SHA256.
    /// </summary>
    private BCrypt.Net.HashType MapHashTypeBcrypt(HashTypeSHA hashType)
    {
        switch (hashType)
        {
            case HashTypeSHA.None:
                return BCrypt.Net.HashType.None;
            case HashTypeSHA.SHA256:
                return BCrypt.Net.HashType.SHA256;
            case HashTypeSHA.SHA384:
                return BCrypt.Net.HashType.SHA384;
            case HashTypeSHA.SHA512:
                return BCrypt.Net.HashType.SHA512;
            default:
                return BCrypt.Net.HashType.SHA256;
        }
    }
    /// <summary>
    /// Returns the SHA-512 digest of the UTF-8 text as 128 uppercase hex characters, two per digest
    /// byte.
    /// </summary>
    internal string PreHash(string text)
    {
        // Convertemos a senha em bytes e passamos para o SHA512.
        var bytes = System.Text.Encoding.UTF8.GetBytes(text);

        var builder = new StringBuilder();

        using (var hasher = System.Security.Cryptography.SHA512.Create())
        {
            // Realizamos a geração a partir dos bytes da senha.
            var hash = hasher.ComputeHash(bytes);

            // Adicionamos cada byte convertendo para HEXADECIMAL no StringBuilder.
            foreach (var x in hash)
                builder.Append(x.ToString("X2"));
        }

        return builder.ToString();

    }
    #endregion
}
