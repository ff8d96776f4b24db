namespace GARMEREL.Lib
{
    /// <summary>
    /// Marca os objetos criados pelas fábricas do <see cref="SOLRITRAFluentFactory"/> (DbServices, ServerLog,
    /// ExecProgress, AutoInc...). Os construtores ("builders") devolvem as instâncias por meio desta marca.
    /// </summary>
    public interface IFactoryItem
    {
    }
}
