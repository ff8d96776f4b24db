using System.Configuration.Internal;
using System.Security.Principal;

namespace GARMEREL.Lib.CustomConfiguration
{
    public interface ICustomConfigSystem : IInternalConfigSystem
    {
        /// <summary>
        /// Método que recupera a fábrica de todas as seções
        /// que ainda estão carregadas na memória.
        /// </summary>
        /// <returns> inst'ancia da fábrica que manipula todas as seções em memória.</returns>
        object GetAllSection();
    }
}
