using System.Data;

namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Esquemas dos filtros da segurança estendida (filial e centro de custo): os campos com que o filtro
    /// de segurança do perfil é montado (ver <see cref="SOLRITRAExtSecurity"/>).
    /// </summary>
    public class SOLRITRASecExtDs : DataSet
    {
        /// <summary>
        /// Constrói o DataSet com os dois esquemas.
        /// </summary>
        public SOLRITRASecExtDs()
        {
            DataSetName = "SOLRITRASecExtDs";
            Tables.Add(new GFILTROFILIALDataTable());
            Tables.Add(new GFILTROCENTROCUSTODataTable());
        }

        /// <summary>
        /// Esquema do filtro de segurança por filial.
        /// </summary>
        public class GFILTROFILIALDataTable : DataTable
        {
            /// <summary>
            /// Constrói o esquema: CODFILIAL e NOME.
            /// </summary>
            public GFILTROFILIALDataTable()
                : base("GFILTROFILIAL")
            {
                Columns.Add(new DataColumn("CODFILIAL", typeof(short)) { Caption = "Filial" });
                Columns.Add(new DataColumn("NOME", typeof(string)) { Caption = "Nome" });
            }
        }

        /// <summary>
        /// Esquema do filtro de segurança por centro de custo.
        /// </summary>
        public class GFILTROCENTROCUSTODataTable : DataTable
        {
            /// <summary>
            /// Constrói o esquema: CODCCUSTO e NOME.
            /// </summary>
            public GFILTROCENTROCUSTODataTable()
                : base("GFILTROCENTROCUSTO")
            {
                Columns.Add(new DataColumn("CODCCUSTO", typeof(string)) { Caption = "Centro de custo" });
                Columns.Add(new DataColumn("NOME", typeof(string)) { Caption = "Nome" });
            }
        }
    }
}
