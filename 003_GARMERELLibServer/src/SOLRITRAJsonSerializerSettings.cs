namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Opções de serialização JSON do <see cref="SOLRITRAJsonSerializer"/>.
    /// </summary>
    public class SOLRITRAJsonSerializerSettings
    {
        #region Propriedades

        /// <summary>
        /// Usa os conversores do FrameHTML: DataSet/DataTable como linhas da tabela mestre
        /// (com as tabelas filhas aninhadas) e ExpandoObject com listas e objetos dinâmicos.
        /// </summary>
        public bool UseCustomConverters { get; set; }

        /// <summary>
        /// Como escrever uma tabela mestre com uma única linha: como objeto (Default)
        /// ou como lista (AlwaysAsArray). Só vale com <see cref="UseCustomConverters"/>.
        /// </summary>
        public SingleRowHandling SingleRowHandling { get; set; }

        #endregion
    }
}
