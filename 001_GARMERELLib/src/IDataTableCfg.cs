/*
 * Table-level builder step that adds typed columns and sets case sensitivity.
 */
namespace GARMEREL.Lib
{
    public interface IDataTableCfg
    {
        IDataColumCfg<T> AddColumn<T>(string columnName);
        IDataTableCfg CaseSensitive(bool caseSensitive = true);
    }
}
