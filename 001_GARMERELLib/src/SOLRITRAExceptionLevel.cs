namespace GARMEREL.Lib
{
    /// <summary>
    /// Nível de gravidade de uma exceção do framework.
    /// </summary>
    public enum SOLRITRAExceptionLevel
    {
        NotSet,
        Low,
        Medium,
        High,
        Error,
        FATAL
    }
}
