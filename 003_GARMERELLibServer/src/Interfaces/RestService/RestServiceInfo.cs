using System;

namespace GARMEREL.Lib.Interfaces.RestService
{
    /// <summary>
    /// Serviço REST lido da lista de serviços (recurso rest_dataservers: Nome;Descrição;Descritor;ID;Tipo;Filtro).
    /// </summary>
    [Serializable]
    public class RestServiceInfo
    {
        /// <summary>Nome do serviço.</summary>
        public string Name { get; set; }

        /// <summary>Descrição do serviço.</summary>
        public string Description { get; set; }

        /// <summary>Descritor (url do WADL); {0} recebe a extensão .svc quando usada.</summary>
        public string Descriptor { get; set; }

        /// <summary>Identificador do serviço.</summary>
        public int ID { get; set; }

        /// <summary>Tipo do serviço.</summary>
        public string Type { get; set; }

        /// <summary>Filtro dos data servers publicados pelo serviço.</summary>
        public string Filter { get; set; }
    }
}
