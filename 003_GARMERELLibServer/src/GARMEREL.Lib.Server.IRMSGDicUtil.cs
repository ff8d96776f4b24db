using System;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Data.ORM;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Métodos de auxilio do GDic.XML dando mais atenção ao gdic.xml
    /// 
    /// Para explicações técnicas e exemplos: 
    /// RM.Lib.Sec/Server/Base/RM.Lib.Server.IRMSGDicUtil.cs
    ///
    /// DiretorioDoFontes/RM.Lib.Sec/Server/Base/Helpers/GDic.Xml
    ///
    /// </summary>
    public interface IRMSGDicUtil : IRMSModule, System.IDisposable
    {
        /// <summary>
        /// Verifica se a coluna existe na tabela.
        /// </summary>
        bool ColumnExists(string tableName, string ColumnName);

        /// <summary>
        /// Verifica se a tabela existe.
        /// </summary>
        bool TableExists(string tableName);

        /// <summary>
        /// Obtém as informações da tabela.
        /// </summary>
        GDicTableInfo GetTableInfo(string tableName);
    }
}
