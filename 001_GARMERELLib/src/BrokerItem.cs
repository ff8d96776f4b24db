using System;
using System.Text;
using System.Collections.Concurrent;


namespace GARMEREL.Lib
{
    [Serializable]
    public class BrokerItem
    {
        private string _localeId;
        private string _caption;
        private string _subType = null;
        private StringBuilder _assembly;
        private string _published;
        
        //## dicionario estatico de strings que contém as dlls do brokerbase
        //## serve para otimizar a utilização de memoria e objectos do sistema
        static private ConcurrentDictionary<string, StringBuilder> _brokerAssemblies = new ConcurrentDictionary<string, StringBuilder>();

        /// <summary>
        /// locale da ação
        /// </summary>
        public string LocaleId
        {
            get
            {
                if (string.IsNullOrEmpty(_localeId))
                    return "BRA";
                return _localeId;
            }
            set
            {
                if (!value.Equals("BRA"))
                    _localeId = value;
            }
        }

        /// <summary>
        /// codigo da ação
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// caption da ação, usadauainda para debug e informacoes
        /// </summary>
        public string Caption
        {
            get
            {
                if (!SOLRITRABroker.IsSlave) 
                    return _caption;
                return null;
            }
            set
            {
                if (!SOLRITRABroker.IsSlave)
                    _caption = value;
                else
                    _caption = null;
            }
        }
        
        /// <summary>
        /// Classe que implementa a acao
        /// </summary>
        public string FullClassName { get; set; }
        
        /// <summary>
        /// Assembly da classe que implementa a acao
        /// </summary>
        public string Assembly
        {
            get
            {
                return _assembly.ToString();
            }

            set
            {

                if (!_brokerAssemblies.ContainsKey(value))
                {
                    var objStrDll = new StringBuilder(1, 100).Append(value);
                    _brokerAssemblies.TryAdd(value, objStrDll);
                    _assembly = objStrDll;
                }
                else
                {
                    if (!_brokerAssemblies.TryGetValue(value, out _assembly))
                        _assembly = new StringBuilder(1, 100).Append(value);
                }
            }
        }
        
        /// <summary>
        /// Tipo da ação: SINGLE, BATCH, TASK
        /// </summary>
        public string Type { get; set; }
        
        /// <summary>
        /// Tipo da ação na colaboração
        /// </summary>
        public string SubType
        {
            get
            {
                return _subType == null ? string.Empty : _subType;
            }
            set
            {
                _subType = value;
            }
        }
        
        /// <summary>
        /// Nível da publicação da ação: N = não publicada / P = parallel / T= transaction
        /// </summary>
        public string Published
        {
            get
            {
                if (string.IsNullOrEmpty(_published))
                    return "N";
                return _published;
            }
            set
            {
                if (!value.Equals("N"))
                    _published = value;
            }
        }

        /// <summary>
        /// Auto registro - libera algumas permissões no broker para registro local (cache de slave) e <br />
        /// nem consultar na base ou master autorgador das ações
        /// </summary>
        public bool AutoRegister { get; set; }

        /// <summary>
        /// True indica que o RegisterAction vai avisar ao autorizador ( master) da criação da Ação
        /// </summary>
        public bool NotifyRegister { get; set; }

        /// <summary>
        /// informa o tipo de host em que a ação pode rodar: "CLIENT", "SERVER","BOTH"
        /// </summary>
        public string HostClientEnabled { get; set; }

        /// <summary>
        /// indica boolean para gerencia de Slice funcionalidade que estará disponivel em novas versões
        /// </summary>
        public bool Sliceable { get; set; }

    }
}
