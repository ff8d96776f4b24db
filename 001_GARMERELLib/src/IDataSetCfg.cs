/*
 * Fluent contracts at data-set level: IDataSetCfg adds tables and parent-child relations, and
 * ConfigProps switches to IDataSetProp. IDataSetProp sets properties keyed by DsProps and can move
 * on to a table.
 */
namespace GARMEREL.Lib
{
    public interface IDataSetCfg
    {
        IDataTableCfg AddTable(string tableName);
        IDataSetCfg AddRelation(string relationName, string tableDotColumParent, string tableDotColumChild);
        IDataSetProp ConfigProps();
        IDataSetCfg AddRelation(
            string relationName,
            string parentTable, string[] columParent,
            string childTable, string[] columChild);
    }

    public interface IDataSetProp
    {
        IDataSetProp DataServerName(string dataServerName);
        IDataSetProp SaveMessage(string saveMessage);
        IDataSetProp AddProps(DsProps props, object value);
        ITableProp ConfigTable(string tableName);
    }
}
