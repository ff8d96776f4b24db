using System;
using System.Collections.ObjectModel;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Init.MenuBaseCollection - Coleção base dos elementos do menu.
    /// </summary>
    /// <remarks>Dá às coleções do menu o comportamento de lista (Count, Add, Insert, Remove, indexador e enumeração)
    /// e guarda o elemento dono da coleção e o nome da propriedade que a expõe.</remarks>
    /// <typeparam name="T">Tipo dos elementos da coleção.</typeparam>
    [Serializable()]
    public class SOLRITRAMenuBaseCollection<T> : Collection<T>
    {
        #region Construtores

        /// <summary>
        /// Construtor sem dono, usado na desserialização.
        /// </summary>
        protected SOLRITRAMenuBaseCollection() : base() { }

        /// <summary>
        /// Construtor com o dono da coleção.
        /// </summary>
        /// <param name="owner">Elemento do menu dono da coleção.</param>
        /// <param name="propertyName">Nome da propriedade do dono que expõe a coleção.</param>
        public SOLRITRAMenuBaseCollection(SOLRITRAMenuBase owner, string propertyName) : base()
        {
            _owner = owner;
            _propertyName = propertyName;
        }

        #endregion

        #region Campos

        private readonly SOLRITRAMenuBase _owner;
        private readonly string _propertyName;

        #endregion
    }
}
