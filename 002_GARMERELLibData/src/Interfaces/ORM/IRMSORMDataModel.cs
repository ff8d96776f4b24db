namespace GARMEREL.Lib.Interfaces.ORM
{
    /// <summary>
    /// Marca as classes de modelo persistidas pelo ORM do DbServices (Get, GetAll, Insert, Update, Delete...).
    /// </summary>
    public interface IRMSORMDataModel
    {
    }
}
