using System;
using System.Windows.Forms;

namespace GARMEREL.Lib.Server.Broker
{
    /// <summary>
    /// Classifica um tipo de um assembly para o broker: o tipo da entrada (<see cref="BrokerItemType"/>) e os seus subtipos,
    /// pelas classes base e interfaces que ele tem.
    /// As classes e interfaces são comparadas pelo nome completo, como faz o MDI: os assemblies do broker são carregados
    /// por LoadFrom, e o mesmo tipo pode vir de outra cópia do assembly.
    /// </summary>
    public class SOLRITRABrokerTypeInfo
    {
        #region Construtor

        /// <summary>
        /// Classifica o tipo informado.
        /// </summary>
        public SOLRITRABrokerTypeInfo(Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));

            ItemType = GetItemType(type);

            if (ItemType == BrokerItemType.ACTION)
            {
                IsActionProcess = HasInterface(type, typeof(IRMSActionServ));
                IsActionView = HasInterface(type, typeof(IRMSActionView));
                IsActionWebView = HasInterface(type, typeof(IRMSActionWebView));
                IsActionWord = HasInterface(type, typeof(IRMSActionWord));
                IsActionExcel = HasInterface(type, typeof(IRMSActionExcel));
                IsActionOutlook = HasInterface(type, typeof(IRMSActionOutlook));
            }
            else if (ItemType == BrokerItemType.SERVER)
            {
                IsServerProcess = HasInterface(type, typeof(IRMSProcess));
                IsSliceableProcess = HasInterface(type, typeof(IRMSSliceableProcess<>));
            }
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Tipo da entrada do broker; NONE se o tipo não entra no broker.
        /// </summary>
        public BrokerItemType ItemType { get; private set; }

        /// <summary>
        /// Ação que executa um processo no servidor (<see cref="IRMSActionServ"/>).
        /// </summary>
        public bool IsActionProcess { get; private set; }

        /// <summary>
        /// Servidor que é um processo (<see cref="IRMSProcess"/>).
        /// </summary>
        public bool IsServerProcess { get; private set; }

        /// <summary>
        /// Ação de visão (<see cref="IRMSActionView"/>).
        /// </summary>
        public bool IsActionView { get; private set; }

        /// <summary>
        /// Ação de visão web (<see cref="IRMSActionWebView"/>).
        /// </summary>
        public bool IsActionWebView { get; private set; }

        /// <summary>
        /// Ação do Word (<see cref="IRMSActionWord"/>).
        /// </summary>
        public bool IsActionWord { get; private set; }

        /// <summary>
        /// Ação do Excel (<see cref="IRMSActionExcel"/>).
        /// </summary>
        public bool IsActionExcel { get; private set; }

        /// <summary>
        /// Ação do Outlook (<see cref="IRMSActionOutlook"/>).
        /// </summary>
        public bool IsActionOutlook { get; private set; }

        /// <summary>
        /// Processo fatiável (IRMSSliceableProcess).
        /// </summary>
        public bool IsSliceableProcess { get; private set; }

        #endregion

        #region Métodos privados

        /// <summary>
        /// Só entram no broker as classes que o broker consegue instanciar: nem abstratas nem genéricas abertas.
        /// </summary>
        private static BrokerItemType GetItemType(Type type)
        {
            if (!type.IsClass || type.IsAbstract || type.ContainsGenericParameters)
                return BrokerItemType.NONE;

            if (HasBaseClass(type, typeof(SOLRITRAAction)))
                return BrokerItemType.ACTION;
            if (HasBaseClass(type, typeof(Form)))
                return BrokerItemType.FORM;
            if (HasBaseClass(type, typeof(UserControl)))
                return BrokerItemType.USRCONTROL;
            if (HasInterface(type, typeof(IRMSServer)))
                return BrokerItemType.SERVER;
            if (HasInterface(type, typeof(IRMSModule)))
                return BrokerItemType.MODULE;
            if (HasInterface(type, typeof(IRMSPlugin)))
                return BrokerItemType.SUBSCRIBER;

            return BrokerItemType.NONE;
        }

        private static bool HasBaseClass(Type type, Type baseClass)
        {
            for (Type current = type.BaseType; current != null; current = current.BaseType)
            {
                if (string.Equals(current.FullName, baseClass.FullName, StringComparison.Ordinal))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Procura a interface pelo nome completo (no caso de uma genérica, o da definição, ex.: "IRMSSliceableProcess`1").
        /// </summary>
        private static bool HasInterface(Type type, Type contract)
        {
            return type.GetInterface(contract.FullName, false) != null;
        }

        #endregion
    }
}
