namespace GARMEREL.Lib
{
    /// <summary>
    /// Tipo do controle de entrada de um campo de filtro (<see cref="SOLRITRAFilterDefs.InputType"/>).
    /// </summary>
    public enum SOLRITRAFilterDefsType
    {
        TextBox
    }
}
