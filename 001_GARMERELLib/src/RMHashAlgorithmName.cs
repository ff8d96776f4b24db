namespace GARMEREL.Lib;

/// <summary>
/// Algoritmo de hash das senhas gravadas no banco de dados.
/// </summary>
public enum RMHashAlgorithmName
{
    /// <summary>
    /// Hash RM clássico: 8 caracteres, chave e senha cifrada.
    /// </summary>
    RM = 0,

    /// <summary>
    /// BCrypt, gravado no formato "#V=...#HA=Bcrypt#H=...".
    /// </summary>
    Bcrypt = 1,

    /// <summary>
    /// Algoritmo antigo do parâmetro "usa hash novo" desligado: o mesmo que <see cref="RM"/>.
    /// </summary>
    HASH_MD5 = RM,

    /// <summary>
    /// Algoritmo novo do parâmetro "usa hash novo" ligado: o mesmo que <see cref="Bcrypt"/>.
    /// Declarado depois de Bcrypt para que o nome gravado no hash continue sendo "Bcrypt".
    /// </summary>
    HASH_SHA512 = Bcrypt,
}
