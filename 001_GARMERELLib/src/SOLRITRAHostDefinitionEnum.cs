namespace GARMEREL.Lib
{
    /// <summary>
    /// Definição do Host. O primeiro commit não usa nenhum item desta enumeração
    /// (só a declara como tipo de <see cref="SOLRITRAHostDefinitionEnumType"/>).
    /// </summary>
    public enum SOLRITRAHostDefinitionEnum
    {
    }
}
