namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Banco para o qual o filtro gera SQL (muda a escrita de datas).
    /// </summary>
    public enum SOLRITRAFilterDbType
    {
        MSSQL,
        Oracle
    }
}
