namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Papel de um parâmetro de fonte de canal RSS (coluna TIPO dos parâmetros da fonte): que campo da
    /// consulta vira a chave, o título, a descrição, o link ou a data de publicação do item.
    /// </summary>
    public enum SOLRITRAFeedValueType
    {
        PK = 0,
        Title = 1,
        Description = 2,
        Url = 3,
        PublishDate = 4
    }
}
