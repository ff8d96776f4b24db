namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Base das fachadas do servidor: objetos de negócio criados por um servidor ou objeto (CreateFacade)
    /// que recebem dele o acesso a banco (DBS) e o progresso de execução (ExecProgress).
    /// </summary>
    public abstract class SOLRITRAFacade : SOLRITRABaseObject
    {
    }
}
