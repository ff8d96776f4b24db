using System;
using System.Linq;
using System.Security.Cryptography;

namespace GARMEREL.Lib;

/// <summary>
/// Classe de extensões relacionado a Proteção de Dados para uso geral.
/// </summary>
public static class DataProtectionExtensions
{

    /// <summary>
    /// Extensão estática para string para realizar as descaracterizações de dados.
    /// </summary>
    /// <param name="input">String a ser descaracterizada</param>
    public static string Anonymize(this string input)
    {
        return new string(input.Select(c => c.Anonymize()).ToArray());
    }
    /// <summary>
    /// Executa a descaracterização do caractere.
    /// </summary>
    /// <param name="input">Caractere para descaracterizar.</param>
    public static char Anonymize(this char input)
    {
        if (input >= '0' && input <= '9')
            return '0';

        return 'X';
    }

    /// <summary>
    /// Verificação de descaracterização genérica.
    /// </summary>
    /// <typeparam name="T">Tipo do objeto</typeparam>
    /// <param name="input">Objeto a ser descaracterizado. </param>
    public static T Anonymize<T>(this T input)
    {
        if (input is string)
        {
            var retornoStr = Anonymize(input as string);
            return (T)(object)retornoStr;
        }
        else if (input is char)
        {
            var retornoCh = Anonymize((input as char?).GetValueOrDefault());
            return (T)(object)retornoCh;
        }
        else
            return default(T);
    }
}
