namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Marca os construtores ("builders") usados pelas extensões do <see cref="SOLRITRAFluentFactory"/>:
    /// cada um cria instâncias de <typeparamref name="T"/> com os seus próprios métodos GetInstance.
    /// </summary>
    public interface IDefaultBuilder<T>
    {
    }
}
