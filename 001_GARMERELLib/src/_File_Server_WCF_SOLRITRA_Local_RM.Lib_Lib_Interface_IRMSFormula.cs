namespace GARMEREL.Lib
{
    /// <summary>
    /// Representa uma fórmula que pode ser executada a distância no servidor
    /// </summary>
    public interface IRMSFormula
    {
        /// <summary>
        /// Executa a fórmula no servidor
        /// </summary>

        object Execute();
    }
}
