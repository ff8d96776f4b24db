using System;
using System.Web;
using System.Web.Services;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace GARMEREL.Lib.Communications
{
    /// <summary>
    /// Serviços com esta definição, <b>NÃO</b> permitem que o Quorum atribua um binding automaticamente.<br />
    /// Quando esse atributo não existe, o Quorum aplica automaticamente um binding HTTP/BasicAuthentication<br />
    /// para permitir que metadados.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SOLRITRAIgnoreWCFBinding : Attribute
    {
        public SOLRITRAIgnoreWCFBinding() { }
    }

    /// <summary>
    /// Especifica um serviço que permite a reescrita de tags HTML. Exemplo de uso: tag &lt;base/&gt;
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class EnableFrameHtmlMessageInspector : Attribute
    {
        public EnableFrameHtmlMessageInspector() { }
    }

    /// <summary>
    /// Atributos básicos de um serviço.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public abstract class SOLRITRABaseService : Attribute
    {
        public string BaseAddress { get; private set; }

        /// <summary>
        /// Indica que a rota deste serviço requer autenticação. É definido com <b>TRUE</b> no construtor padrão.
        /// </summary>
        public bool RequireAuthentication { get; set; } = true;

        protected SOLRITRABaseService()
        {
            this.BaseAddress = null;
        }

        protected SOLRITRABaseService(string baseAddress)
        {
            this.BaseAddress = baseAddress;
        }
    }

    /// <summary>
    /// Especifica que o serviço será um serviço REST que retorna um JSON RAW.<br />
    /// Objetos serializados serão roteados por suas referências, como Objetos serviço comuns.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SOLRITRARestRawService : SOLRITRABaseService
    {
        public SOLRITRARestRawService() {}
        public SOLRITRARestRawService(string baseAddress) : base(baseAddress) { }
    }

    /// <summary>
    /// Especifica um serviço HTML cuja rota não requer autenticação.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SOLRITRAHtmlService : SOLRITRABaseService
    {
        public SOLRITRAHtmlService()
        {
            this.RequireAuthentication = false;
        }
    }

    /// <summary>
    /// Especifica um serviço que permite solicitações HTTP OPTIONS dinâmicas em métodos marcados com o atributo WebInvoke.<br />
    /// Sem isso, o serviço começará a retornar "Método não permitido" para o CORS.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class EnableCORS : Attribute
    {
        public EnableCORS() { }
    }
}
