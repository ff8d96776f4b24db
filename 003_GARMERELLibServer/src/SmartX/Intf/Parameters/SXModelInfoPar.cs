namespace GARMEREL.Lib.SmartX.Intf.Parameters
{
    /// <summary>
    /// Informações de um modelo SmartX.
    /// </summary>
    public class SXModelInfoPar
    {
        /// <summary>
        /// Nome do modelo.
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// Descrição do modelo.
        /// </summary>
        public string ModelDescription { get; set; }

        /// <summary>
        /// Assembly que contém a classe do modelo.
        /// </summary>
        public string AssemblyName { get; set; }

        /// <summary>
        /// Nome completo da classe do modelo.
        /// </summary>
        public string FullClassName { get; set; }

        /// <summary>
        /// Nome da classe do modelo.
        /// </summary>
        public string ClassName { get; set; }
    }
}
