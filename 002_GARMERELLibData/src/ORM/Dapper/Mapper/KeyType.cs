namespace GARMEREL.Lib.Data.ORM.Dapper.Mapper
{
    public enum KeyType
    {
        NotAKey = 0,
        Identity = 1,
        Guid = 2,
        Assigned = 3,
        /// <summary>
        /// Chave informada explicitamente pela aplicação (o valor vem do objeto, como em <see cref="Assigned"/>).
        /// </summary>
        Explicit = 4
    }
}
