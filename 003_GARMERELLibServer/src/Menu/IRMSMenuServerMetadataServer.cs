using System;
using System.Collections.Generic;
using System.ServiceModel;
using GARMEREL.Lib.Server.Menu.Metadata;

namespace GARMEREL.Lib.Server.Menu
{
    /// <summary>
    /// Contrato do servidor de metadados do menu: os menus cadastrados em GMENU.
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSMenuServerMetadataServer : IRMSServer, IDisposable
    {
        /// <summary>
        /// Devolve os menus cadastrados do tipo informado.
        /// </summary>
        [OperationContract(Name = "GetMenusByType")]
        IEnumerable<SOLRITRAMenuServerMetadataDto> GetMenus(MenuServerMetadataMenuType menuType);

        /// <summary>
        /// Devolve todos os menus cadastrados.
        /// </summary>
        [OperationContract]
        IEnumerable<SOLRITRAMenuServerMetadataDto> GetMenus();
    }
}
