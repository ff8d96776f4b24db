using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.Reflection;

namespace GARMEREL.Lib.ConfigOptions
{
    /// <summary>
    /// Configurações da aplicação. O valor de uma opção de <see cref="RMSCONFIGOPTIONSENUM"/> é lido
    /// dos adapters registrados, pela chave igual ao nome da opção (o último adapter registrado tem precedência),
    /// e, quando nenhum a informa (valor vazio conta como não informado), vem do valor padrão do seu
    /// <see cref="ConfigOptionsAttribute"/>.
    /// </summary>
    public class Settings
    {
        #region Variáveis

        /// <summary>
        /// Nome do arquivo de configuração global, procurado no diretório informado em CONFIGPATH.
        /// </summary>
        public const string AppGlobalConfigFile = "ConfigGlobal.config";

        private static readonly Settings _default = new Settings();

        private readonly object _lock = new object();
        private volatile ISettingsAdapter[] _adapters = new ISettingsAdapter[0];

        // Valor (texto) já resolvido de cada opção: do adapter ou o padrão do atributo
        private readonly ConcurrentDictionary<RMSCONFIGOPTIONSENUM, string> _cache = new ConcurrentDictionary<RMSCONFIGOPTIONSENUM, string>();

        #endregion

        #region Propriedades estáticas

        /// <summary>
        /// Configurações da aplicação.
        /// </summary>
        public static Settings Default
        {
            get { return _default; }
        }

        /// <summary>
        /// appSettings do arquivo de configuração da aplicação, usadas na inicialização,
        /// antes que qualquer adapter seja registrado.
        /// </summary>
        public static NameValueCollection Initialization
        {
            get { return ConfigurationManager.AppSettings; }
        }

        #endregion

        #region Métodos públicos

        /// <summary>
        /// Registra um adapter de configurações. Os valores já lidos são descartados.
        /// </summary>
        /// <param name="adapter">Adapter com as configurações</param>
        public void RegisterAdapter(ISettingsAdapter adapter)
        {
            if (adapter == null)
                throw new ArgumentNullException(nameof(adapter));

            lock (_lock)
            {
                ISettingsAdapter[] adapters = new ISettingsAdapter[_adapters.Length + 1];
                Array.Copy(_adapters, adapters, _adapters.Length);
                adapters[_adapters.Length] = adapter;
                _adapters = adapters;
                _cache.Clear();
            }
        }

        /// <summary>
        /// Devolve o valor da configuração convertido para o tipo pedido.
        /// </summary>
        /// <typeparam name="T">Tipo do valor</typeparam>
        /// <param name="option">Opção de configuração</param>
        /// <param name="useCache">Usa o valor já lido anteriormente; falso lê novamente dos adapters
        /// (quem guarda o valor por conta própria passa falso)</param>
        /// <returns>Valor da configuração, o padrão do atributo quando não informada ou default(T) quando não há nenhum dos dois</returns>
        public T GetValue<T>(RMSCONFIGOPTIONSENUM option, bool useCache = true)
        {
            string value = GetTextValue(option, useCache);
            if (value == null)
                return default(T);

            try
            {
                return (T)ConvertValue(value, typeof(T));
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                throw new ConfigurationErrorsException(
                    string.Format("Valor inválido para a configuração {0}: \"{1}\" não é {2}.", option, value, typeof(T).Name), e);
            }
        }

        /// <summary>
        /// Devolve o valor da configuração com o tipo que o seu <see cref="ConfigOptionsAttribute"/> indica:
        /// bool (Boolean), int (Numeric) ou string (Text e SpecifiedValues).
        /// </summary>
        /// <param name="option">Opção de configuração</param>
        /// <param name="useCache">Usa o valor já lido anteriormente</param>
        public dynamic GetValue(RMSCONFIGOPTIONSENUM option, bool useCache = true)
        {
            ConfigOptionsAttribute attribute = GetAttribute(option);
            switch (attribute == null ? ConfigOptionsType.Text : attribute.Type)
            {
                case ConfigOptionsType.Boolean:
                    return GetValue<bool>(option, useCache);
                case ConfigOptionsType.Numeric:
                    return GetValue<int>(option, useCache);
                default:
                    return GetValue<string>(option, useCache);
            }
        }

        #endregion

        #region Métodos internos

        /// <summary>
        /// Devolve o valor (texto) da chave no adapter de maior precedência que a informa, ou null.
        /// </summary>
        /// <param name="key">Chave da configuração</param>
        internal string GetAdapterValue(string key)
        {
            ISettingsAdapter[] adapters = _adapters;
            for (int i = adapters.Length - 1; i >= 0; i--)
            {
                string value = Convert.ToString(adapters[i].GetValue(key), CultureInfo.InvariantCulture);
                if (!string.IsNullOrEmpty(value))
                    return value;
            }
            return null;
        }

        #endregion

        #region Métodos privados

        private string GetTextValue(RMSCONFIGOPTIONSENUM option, bool useCache)
        {
            string value;
            if (useCache && _cache.TryGetValue(option, out value))
                return value;

            value = GetAdapterValue(option.ToString());
            if (value == null)
            {
                ConfigOptionsAttribute attribute = GetAttribute(option);
                value = attribute == null ? null : attribute.DefaultValue;
            }

            _cache[option] = value;
            return value;
        }

        private static ConfigOptionsAttribute GetAttribute(RMSCONFIGOPTIONSENUM option)
        {
            FieldInfo field = typeof(RMSCONFIGOPTIONSENUM).GetField(option.ToString(), BindingFlags.Public | BindingFlags.Static);
            return field == null ? null : field.GetCustomAttribute<ConfigOptionsAttribute>();
        }

        private static object ConvertValue(string value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;

            if (type == typeof(string) || type == typeof(object))
                return value;

            value = value.Trim();
            if (type == typeof(bool))
            {
                bool result;
                if (bool.TryParse(value, out result))
                    return result;
                return Convert.ToInt32(value, CultureInfo.InvariantCulture) != 0;
            }
            if (type.IsEnum)
                return Enum.Parse(type, value, true);

            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
