using System.Collections.Generic;
using GARMEREL.Lib.SmartX.Intf.Parameters;

namespace GARMEREL.Lib.SmartX.Intf
{
    /// <summary>
    /// Módulo de armazenamento do SmartX ("SXStorageModule"): eventos e modelos cadastrados.
    /// </summary>
    public interface ISXStorageModule : IRMSModule
    {
        /// <summary>
        /// Eventos SmartX cadastrados.
        /// </summary>
        IReadOnlyList<SXEventDescriptorPar> GetSmartxEvents();

        /// <summary>
        /// Modelos SmartX cadastrados.
        /// </summary>
        IEnumerable<SXModelInfoPar> GetSmartXModels();
    }
}
