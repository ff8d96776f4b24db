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
        OriginTable,
        BaseTableNames,
        CodSistema,
        PrimaryKeys
    }
}
