using System;

namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Estado da paginação de um DataSet (guardado nas propriedades estendidas do DataSet):
    /// página pedida, tamanho da página, totais calculados e a pesquisa que posiciona a página.
    /// </summary>
    [Serializable]
    public class SOLRITRAPaginationData
    {
        public SOLRITRAPaginationData()
        {
            Enabled = true;
            CurrentPage = 1;
            SearchFieldType = PaginationSearchColType.String;
        }

        #region Página

        public bool Enabled { get; set; }
        public int RowsPerPage { get; set; }
        public int CurrentPage { get; set; }
        public string OrderBy { get; set; }

        /// <summary>
        /// Total de linhas da consulta, calculado na última página lida.
        /// </summary>
        public int RowCount { get; set; }
        public int PageCount { get; set; }

        #endregion

        #region Pesquisa

        /// <summary>
        /// Pede que a página seja a da primeira linha cujo campo <see cref="SearchField"/> comece por <see cref="SearchValue"/>.
        /// </summary>
        public bool IsSearch { get; set; }
        public string SearchField { get; set; }
        public PaginationSearchColType SearchFieldType { get; set; }
        public string SearchValue { get; set; }

        /// <summary>
        /// Pesquisa desde o início (true) ou a partir da página seguinte à atual (false).
        /// </summary>
        public bool SearchFromStart { get; set; }
        public bool SearchFound { get; set; }

        #endregion
    }
}
