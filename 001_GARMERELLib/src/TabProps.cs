namespace GARMEREL.Lib
{
    public enum TabProps
    {
        Id,
        Caption,
        DetailMode,
        UserFieldsApp,
        ReadOnly,
        GridID,
        OriginTables,
        ConditionalFormat,
        MetadataProjectID,
        AllowMultipleRecords,
        Required,
        Master,
        Detail,
        ApiName,
        ApiContext,
        DateTimeMode,
        Group,
        /// <summary>
        /// Tabelas de origem das colunas da consulta (string[]), obtidas do schema do SQL pelo DbServices.
        /// </summary>
        BaseTableNames,
        /// <summary>
        /// Sinônimo de <see cref="BaseTableNames"/> (nome usado pela segurança estendida).
        /// </summary>
        OriginTable = BaseTableNames,
        CodSistema,
        PrimaryKeys
    }
}
