using System;
using System.Linq;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Marca um server que abre conexão sem usuário logado, entrando como o serviço informado
    /// (login de serviço do SOLRITRALoginAsServiceModule).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class SOLRITRALoginAnonimo : Attribute
    {
        public SOLRITRALoginAnonimo(string serviceId)
        {
            ServiceId = serviceId;
        }

        /// <summary>
        /// Identificador do serviço usado no login.
        /// </summary>
        public string ServiceId { get; private set; }

        /// <summary>
        /// Devolve o atributo do tipo (ou de um ancestral), ou null.
        /// </summary>
        public static SOLRITRALoginAnonimo GetInstanceAttribute(Type type)
        {
            if (type == null) return null;
            return type.GetCustomAttributes(typeof(SOLRITRALoginAnonimo), true).OfType<SOLRITRALoginAnonimo>().FirstOrDefault();
        }
    }
}
