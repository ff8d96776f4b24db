using System;
using System.Collections.Generic;
using System.Text;
using Dapper;
using GARMEREL.Lib.Data.ORM.SQL;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Métodos de extensão para o dicionário de parâmetros (nome/valor) das consultas Dapper.
    /// </summary>
    public static class SOLRITRAParametersExtensions
    {
        /// <summary>
        /// Inclui o valor no dicionário sob um nome de parâmetro novo, gerado a partir de <paramref name="name"/>
        /// e único no dicionário, e retorna esse nome já com o prefixo do dialeto (ex.: "@CODUSUARIO_0"), pronto para o SQL.
        /// </summary>
        /// <remarks>A chave gravada no dicionário não tem o prefixo (ex.: "CODUSUARIO_0").</remarks>
        /// <param name="parameters">Dicionário de parâmetros da consulta.</param>
        /// <param name="name">Nome base do parâmetro, normalmente o nome da coluna ou propriedade.</param>
        /// <param name="value">Valor do parâmetro.</param>
        /// <param name="dialect">Dialeto SQL, que define o prefixo dos parâmetros.</param>
        public static string AddNewParameterAndNameIt(this IDictionary<string, object> parameters, string name, object value, ISqlDialect dialect)
        {
            if (dialect == null)
                throw new ArgumentNullException("dialect");

            string baseName = CleanName(name);
            int index = parameters.Count;
            string key = baseName + "_" + index;
            while (parameters.ContainsKey(key))
                key = baseName + "_" + (++index);

            parameters.Add(key, value);
            return dialect.ParameterPrefix + key;
        }

        /// <summary>Cria os <see cref="DynamicParameters"/> do Dapper com os parâmetros do dicionário.</summary>
        public static DynamicParameters ToDynamicParameters(this IDictionary<string, object> parameters)
        {
            DynamicParameters result = new DynamicParameters();
            foreach (KeyValuePair<string, object> parameter in parameters)
                result.Add(parameter.Key, parameter.Value);
            return result;
        }

        /// <summary>Mantém letras e dígitos ASCII e '_' (os demais viram '_') e garante que o nome comece por letra.</summary>
        private static string CleanName(string name)
        {
            StringBuilder builder = new StringBuilder();
            foreach (char c in name ?? string.Empty)
                builder.Append(IsAsciiLetter(c) || (c >= '0' && c <= '9') || c == '_' ? c : '_');

            if (builder.Length == 0 || !IsAsciiLetter(builder[0]))
                builder.Insert(0, 'P');
            return builder.ToString();
        }

        private static bool IsAsciiLetter(char c)
        {
            return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
        }
    }
}
