using System;
using System.Data;
using System.Security.Cryptography;
using GARMEREL.Lib;

namespace GARMEREL.Lib.Server
{
    public interface IRMSHashModule : IRMSModule, System.IDisposable
    {
        bool UpdateHash(DataRow row, String password);

        bool UseNewHash();

        /// <summary>
        /// Verifica se o algoritmo usado no hash é diferente do memso o qual a aplicação usa.
        /// </summary>
        /// <param name="pwdStrHash"></param>
        /// <returns>True caso algoritimos sejam diferentes.</returns>
        bool IsDifferentAlgorithms(string pwdStrHash);

        /// <summary>
        /// Identifica o algoritmo utilizado na aplicação.
        /// </summary>
        /// <returns></returns>
        RMHashAlgorithmName DetectHashAlgorithmRM();

        /// <summary>
        /// Gera o hash do texto com o algoritmo definido na aplicação.
        /// </summary>
        /// <param name="text">Texto.</param>
        string GeneratePasswordWithDefinedHashAlgorithm(string text);

        /// <summary>
        /// Verifica se a senha confere com o hash informado.
        /// </summary>
        /// <param name="pwdStrHash">Hash da senha.</param>
        /// <param name="correctPwd">Senha.</param>
        bool CheckPassword(string pwdStrHash, string correctPwd);

        /// <summary>
        /// Gera o hash do texto com o algoritmo informado.
        /// </summary>
        /// <param name="text">Texto.</param>
        /// <param name="algoritmo">Algoritmo.</param>
        string GeneratePassword(string text, RMHashAlgorithmName algoritmo);
    }
    }
