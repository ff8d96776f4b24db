using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Utilitários gerais do framework.
    /// </summary>
    public static class SOLRITRAUtils
    {
        #region Tipos
        /// <summary>
        /// Assemblies em que um tipo é procurado.
        /// </summary>
        public enum RMSGETASSEMBLYTYPE
        {
            /// <summary>
            /// Todos os assemblies carregados no domínio.
            /// </summary>
            ALL
        }
        #endregion

        #region Assemblies e tipos
        /// <summary>
        /// Retorna a pasta em que está o arquivo do assembly.
        /// </summary>
        public static string GetAssemblyPath(Assembly assembly)
        {
            string location = assembly.Location;
            if (string.IsNullOrEmpty(location))
                location = new Uri(assembly.CodeBase).LocalPath;
            return Path.GetDirectoryName(location);
        }

        /// <summary>
        /// Procura o tipo pelo nome completo nos assemblies já carregados.
        /// </summary>
        public static Type GetTypeInLoadedAssemblies(string typeName, RMSGETASSEMBLYTYPE assemblyType)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(typeName, false, true);
                if (type != null)
                    return type;
            }
            return null;
        }

        /// <summary>
        /// Indica se o código está rodando dentro do designer do Visual Studio.
        /// </summary>
        public static bool DesignMode()
        {
            string processName = Process.GetCurrentProcess().ProcessName;
            return string.Equals(processName, "devenv", StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region Serialização
        /// <summary>
        /// Desserializa o XML para um objeto do tipo informado.
        /// </summary>
        public static object XMLToObject(string xml, Type type)
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            using (StringReader reader = new StringReader(xml))
                return new XmlSerializer(type).Deserialize(reader);
        }
        #endregion

        #region Digitação e endereços
        /// <summary>
        /// Valida a tecla digitada num campo numérico: aceita dígitos, o sinal no início e um separador decimal
        /// ('.' ou ',' viram o separador da cultura) seguido de no máximo <paramref name="decimals"/> casas.
        /// </summary>
        public static bool ValidateKeyPress(string value, ref char key, int position, int decimals)
        {
            value = value ?? string.Empty;
            if (char.IsControl(key))
                return true;

            char separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
            int separatorIndex = value.IndexOf(separator);

            if (char.IsDigit(key))
                return separatorIndex < 0 || position <= separatorIndex || value.Length - separatorIndex - 1 < decimals;

            if (key == '.' || key == ',')
            {
                if (decimals <= 0 || separatorIndex >= 0)
                    return false;
                key = separator;
                return true;
            }

            return key == '-' && position == 0 && value.IndexOf('-') < 0;
        }

        /// <summary>
        /// Retorna o servidor de um endereço: "protocolo://host:porta" ou, com <paramref name="onlyHost"/>, só o host.
        /// </summary>
        public static string GetHostName(string address, bool onlyHost)
        {
            if (address.IndexOf("://", StringComparison.Ordinal) < 0)
                address = "http://" + address;
            Uri uri = new Uri(address);
            return onlyHost ? uri.Host : uri.GetLeftPart(UriPartial.Authority);
        }
        #endregion
    }
}
