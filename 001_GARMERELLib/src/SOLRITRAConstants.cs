namespace GARMEREL.Lib
{
    /// <summary>
    /// Constantes do framework.
    /// </summary>
    public static class SOLRITRAConstants
    {
        /// <summary>
        /// Namespace dos contratos WCF (ServiceContract/DataContract).
        /// </summary>
        public const string NameSpaceValrelin = "http://www.valrelin.com/";

        public const string SOLRITRANamespace = NameSpaceValrelin;
    }
}
