namespace GARMEREL.Lib.Data.ORM.Dapper.Mapper
{
    public enum KeyType
    {
        NotAKey = 0,
        Identity = 1,
        Guid = 2,
        Assigned = 3
    }
}
