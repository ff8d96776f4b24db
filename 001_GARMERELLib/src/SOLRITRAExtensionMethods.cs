using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Contém os metodos de extensão
    /// </summary>
    public static class SOLRITRAExtensionMethods
    {
        ///<summary>
        /// Esta função extende a função Substring para evitar a Exception quando startIndex + length é maior que o tamanho da string
        ///</summary>
        ///<param name="value">String de origem</param>
        ///<param name="startIndex">Início do substring</param>
        ///<param name="length">Quantidade de caracteres de substring</param>
        ///<return>Retorna o Substring que é a porção da string que começa em startIndex e tem comprimento length. Se o comprimento da string não suportar, retorna a partir de startIndex até o fim.</return>
        public static string SafeSubstring(this string value, int startIndex, int length)
        {
            if (startIndex + length < value.Length)
            {
                return value.Substring(startIndex, length);
            }

            return value.Substring(startIndex);
        }

        #region String

        /// <summary>
        /// Formata a string com os argumentos informados (equivale a <see cref="string.Format(IFormatProvider, string, object[])"/> com a cultura atual).
        /// </summary>
        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }

        #endregion

        #region DataTable

        /// <summary>Chave das ExtendedProperties da tabela com as tabelas de origem (partes) da atualização; é a mesma de DbServices.UpdatePartsExtendedProp.</summary>
        private const string UpdatePartsExtendedProp = "@updateParts";

        /// <summary>Inclui ou substitui um valor nas ExtendedProperties da tabela.</summary>
        public static void AddExtendedProperty(this DataTable table, string key, object value)
        {
            if (table == null)
                return;
            table.ExtendedProperties[key] = value;
        }

        /// <summary>Obtém as tabelas de origem (partes) usadas para atualizar a tabela no banco, ou nulo se não foram definidas.</summary>
        public static string[] GetUpdateParts(this DataTable table)
        {
            return table.ExtendedProperties[UpdatePartsExtendedProp] as string[];
        }

        /// <summary>Define as tabelas de origem (partes) usadas para atualizar a tabela no banco; sem nomes, remove a definição.</summary>
        public static void SetUpdateParts(this DataTable table, params string[] originNames)
        {
            string[] parts = (originNames ?? new string[0]).Where(n => !string.IsNullOrWhiteSpace(n)).ToArray();
            if (parts.Length > 0)
                table.ExtendedProperties[UpdatePartsExtendedProp] = parts;
            else
                table.ExtendedProperties.Remove(UpdatePartsExtendedProp);
        }

        #endregion

        #region Assembly

        /// <summary>
        /// Obtém os tipos do assembly que atendem ao filtro, mesmo quando parte deles não pode ser carregada.
        /// </summary>
        /// <param name="assembly">Assembly a inspecionar.</param>
        /// <param name="predicate">Filtro dos tipos.</param>
        /// <param name="exceptions">Erros de carga dos tipos que falharam, ou nulo se todos foram carregados.</param>
        public static IEnumerable<Type> GetLoadableTypes(this Assembly assembly, Func<Type, bool> predicate, out Exception[] exceptions)
        {
            Type[] types;
            exceptions = null;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
                exceptions = ex.LoaderExceptions.Where(e => e != null).ToArray();
            }
            return types.Where(predicate).ToList();
        }

        #endregion
    }
}
