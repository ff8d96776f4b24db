using System.Collections.Generic;

using GARMEREL.Lib;
using GARMEREL.Lib.Api;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Operações que cada servidor CRUD implementa; os métodos públicos de <see cref="SOLRITRACrudServer{TViewModel}"/>
    /// (GetAll, Get, Post...) disparam os eventos e workflows em volta delas.
    /// </summary>
    public abstract partial class SOLRITRACrudServer<TViewModel>
    {
        #region Operações CRUD

        /// <summary>Lê os registros que atendem à consulta.</summary>
        /// <param name="query">Consulta (filtro, ordem, paginação).</param>
        /// <param name="hasNext">Indica se existem mais registros após a página retornada.</param>
        protected abstract IEnumerable<TViewModel> OnGetAll(SOLRITRAApiQuery query, out bool hasNext);

        /// <summary>Lê o registro identificado por <paramref name="id"/>.</summary>
        protected abstract TViewModel OnGet(string id, SOLRITRAApiQuery query);

        /// <summary>Lê os registros para o lookup.</summary>
        protected abstract IEnumerable<TViewModel> OnGetLookupAll(SOLRITRAApiQuery query, out bool hasNext);

        /// <summary>Lê um registro para o lookup.</summary>
        protected abstract TViewModel OnGetLookup(string id, SOLRITRAApiQuery query);

        /// <summary>Inclui o registro e o retorna como ficou gravado.</summary>
        protected abstract TViewModel OnPost(TViewModel record);

        /// <summary>Substitui o registro identificado por <paramref name="id"/>.</summary>
        protected abstract TViewModel OnPut(string id, TViewModel record);

        /// <summary>Altera parcialmente o registro identificado por <paramref name="id"/>.</summary>
        protected abstract TViewModel OnPatch(string id, TViewModel record);

        /// <summary>Exclui o registro identificado por <paramref name="id"/>.</summary>
        protected abstract void OnDelete(string id);

        /// <summary>Conta os registros que atendem à consulta.</summary>
        protected abstract int OnGetTotalRecords(SOLRITRAApiQuery query);

        #endregion
    }
}
