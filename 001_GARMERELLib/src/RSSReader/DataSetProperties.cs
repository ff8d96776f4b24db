namespace GARMEREL.Lib.RSSReader
{
    /// <summary>
    /// Base das classes que configuram as propriedades (<see cref="DataProps"/>) das tabelas e colunas de um
    /// DataSet do leitor de RSS. A configuração é feita no construtor da classe derivada, que recebe o DataSet.
    /// </summary>
    public abstract class DataSetProperties
    {
        protected DataSetProperties()
        {
        }
    }
}
