using System;
using System.Collections.Generic;
using System.Linq;

namespace GARMEREL.Lib.Server.Broker
{
    /// <summary>
    /// Dados de uma entrada do broker encontrada num assembly, antes de entrar nas entradas do broker (<see cref="BrokerItem"/>).
    /// Os valores são textos, como os monta SOLRITRABrokerFile.
    /// </summary>
    public class SOLRITRABrokerInfo
    {
        #region Construtor

        /// <summary>
        /// Cria a informação com os valores das colunas do broker, na ordem delas.
        /// </summary>
        public SOLRITRABrokerInfo(string localeId, string id, string caption, string fullClassName, string assembly, string type,
            string subType, string published, string autoRegister, string notifyRegister, string hostClientEnabled, string sliceable)
        {
            LocaleId = localeId;
            Id = id;
            Caption = caption;
            FullClassName = fullClassName;
            Assembly = assembly;
            Type = type;
            SubType = subType;
            Published = published;
            AutoRegister = autoRegister;
            NotifyRegister = notifyRegister;
            HostClientEnabled = hostClientEnabled;
            Sliceable = sliceable;
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Localização da entrada ("BRA" por padrão).
        /// </summary>
        public string LocaleId { get; set; }

        /// <summary>
        /// Identificador da entrada: o nome da classe ou o código da ação localizada.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Título.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Namespace e nome da classe.
        /// </summary>
        public string FullClassName { get; set; }

        /// <summary>
        /// Nome do arquivo do assembly.
        /// </summary>
        public string Assembly { get; set; }

        /// <summary>
        /// Tipo da entrada: a letra de <see cref="BrokerItemType"/>.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Subtipos separados por ";" (P, V, W, R, E, O) ou "API".
        /// </summary>
        public string SubType { get; set; }

        /// <summary>
        /// "S": ação publicada; "N": não publicada.
        /// </summary>
        public string Published { get; set; }

        /// <summary>
        /// "True" se o servidor é registrado sozinho pelo Host.
        /// </summary>
        public string AutoRegister { get; set; }

        /// <summary>
        /// "True" se o servidor avisa o Host ao ser registrado.
        /// </summary>
        public string NotifyRegister { get; set; }

        /// <summary>
        /// "True" se o objeto pode rodar no host cliente.
        /// </summary>
        public string HostClientEnabled { get; set; }

        /// <summary>
        /// "T" se o processo é fatiável.
        /// </summary>
        public string Sliceable { get; set; }

        #endregion

        #region Entradas do broker

        /// <summary>
        /// Indica se esta informação pode entrar no broker: não pode se já há uma entrada com a mesma localização e o mesmo identificador
        /// (o broker acha as entradas por esse par, e fica a primeira).
        /// </summary>
        public bool isIncludableBrokerRow(IRMSBrokerData brokerData)
        {
            return !GetBrokerItems(brokerData).Any();
        }

        /// <summary>
        /// Entradas do broker com a mesma localização e o mesmo identificador desta informação.
        /// </summary>
        public IEnumerable<BrokerItem> GetBrokerItems(IRMSBrokerData brokerData)
        {
            if (brokerData?.Entries == null)
                return Enumerable.Empty<BrokerItem>();

            string localeId = GetLocaleId();
            return brokerData.Entries
                .Where(item => string.Equals(item.LocaleId, localeId, StringComparison.InvariantCultureIgnoreCase)
                            && string.Equals(item.Id, Id, StringComparison.InvariantCultureIgnoreCase))
                .ToList();
        }

        /// <summary>
        /// Inclui esta informação nas entradas do broker.
        /// </summary>
        public void AddToBrokerDataSet(IRMSBrokerData brokerData)
        {
            if (brokerData?.Data == null)
                throw new ArgumentNullException(nameof(brokerData));
            if (string.IsNullOrEmpty(Id) || string.IsNullOrEmpty(FullClassName) || string.IsNullOrEmpty(Assembly))
                throw new InvalidOperationException("A entrada do broker precisa de identificador, classe e assembly: " + Id + " / " + FullClassName + " / " + Assembly);

            brokerData.Data.Add(CreateBrokerItem());
        }

        /// <summary>
        /// Retira a entrada informada das entradas do broker.
        /// </summary>
        public void RemoveToBrokerDataSet(IRMSBrokerData brokerData, BrokerItem item)
        {
            if (brokerData?.Data == null)
                throw new ArgumentNullException(nameof(brokerData));

            brokerData.Data.Remove(item);
        }

        #endregion

        #region Métodos privados

        private BrokerItem CreateBrokerItem()
        {
            return new BrokerItem
            {
                LocaleId = GetLocaleId(),
                Id = Id,
                Caption = Caption,
                FullClassName = FullClassName,
                Assembly = Assembly,
                Type = Type,
                SubType = SubType,
                Published = string.IsNullOrEmpty(Published) ? "N" : Published,
                AutoRegister = ToBoolean(AutoRegister),
                NotifyRegister = ToBoolean(NotifyRegister),
                HostClientEnabled = Convert.ToString(ToBoolean(HostClientEnabled)),
                Sliceable = ToBoolean(Sliceable)
            };
        }

        private string GetLocaleId()
        {
            return string.IsNullOrEmpty(LocaleId) ? "BRA" : LocaleId;
        }

        /// <summary>
        /// "True"/"False" (Convert.ToString de um bool), "T"/"F" ou "S"/"N".
        /// </summary>
        private static bool ToBoolean(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return false;

            value = value.Trim();
            return string.Equals(value, bool.TrueString, StringComparison.OrdinalIgnoreCase)
                || string.Equals(value, "T", StringComparison.OrdinalIgnoreCase)
                || string.Equals(value, "S", StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
