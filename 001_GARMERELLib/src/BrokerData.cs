/*
 * Holds a list of BrokerItem records that subclasses store through the abstract Entries property,
 * with lookup, add, remove and positional access all working on that list. ListToTable turns any
 * sequence of items into a DataTable with a fixed schema built by CreateDataSet, whose
 * three-column key rejects repeated items. Dispose empties the list and leaves Entries null, so
 * after it the list members fail, except Find, which then returns null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Security.AccessControl;
using System.Xml.Serialization;
using System.Collections.Concurrent;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Subclasses supply the storage behind Entries and the body of Copy.
    /// </summary>
    [Serializable]
    public abstract class BrokerData : IDisposable
    {
        /// <summary>
        /// Cria uma nova instancia de dados
        /// </summary>
        protected BrokerData()
        {
            // Goes through the subclass's Entries setter, so each instance starts with an empty
            // list whatever storage the subclass uses.
            Entries = new List<BrokerItem>();
        }

        public abstract BrokerData Copy();

        /// <summary>
        /// Lista de Items no banco
        /// </summary>
        [XmlIgnore]
        public abstract List<BrokerItem> Entries { get; set; }

        /// <summary>
        /// Converte uma lista de objetos do tipo BrokerItem para tabela
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static DataTable ListToTable(IEnumerable<BrokerItem> items)
        {
            // Each call builds a new DataSet, so the returned table is never shared between calls;
            // it stays in that DataSet's Tables collection.
            var ds = CreateDataSet();

            foreach (var bi in items)
            {
                // A row that cannot be added is traced and skipped, and the loop goes on. One
                // example is an item with the same LocaleId, Id and FullClassName as an earlier
                // row, which breaks the table's primary key.
                try
                {
                    var dr = ds.Tables[0].NewRow();

                    dr["LocaleId"] = bi.LocaleId;
                    dr["Id"] = bi.Id;
                    dr["Caption"] = bi.Caption;
                    dr["FullClassName"] = bi.FullClassName;
                    dr["Assembly"] = bi.Assembly;
                    dr["Type"] = bi.Type;
                    dr["SubType"] = bi.SubType;
                    dr["Published"] = bi.Published;
                    dr["AutoRegister"] = bi.AutoRegister;
                    dr["NotifyRegister"] = bi.NotifyRegister;
                    dr["HostClientEnabled"] = bi.HostClientEnabled;
                    dr["Sliceable"] = bi.Sliceable;
                    ds.Tables[0].Rows.Add(dr);
                }
                catch (Exception e)
                {
                    Trace.WriteLine("#BrokerList - Não foi possível ao adicionar o item na pesquisa - ID:" + bi.Id + " Assembly: " + bi.Assembly + " - Erro: " + e.Message);
                }
            }
            // Marks the added rows as Unchanged, so GetChanges on the returned table finds
            // nothing.
            ds.Tables[0].AcceptChanges();
            ds.AcceptChanges();
            return ds.Tables[0];
        }



        /// <summary>
        /// Pesquisa um elemento na base (ID + LocaleID)
        /// </summary>
        /// <param name="pk"></param>
        /// <returns></returns>
        public virtual BrokerItem Find(object[] pk)
        {
            // A null or empty list gives null before pk is read.
            if ((Entries?.Count ?? 0) <= 0) return null;
            // pk must hold at least two elements: the locale first, then the id. Only the id is
            // trimmed, and both are compared case-insensitively, so pk {"PT-BR", " 10 "} matches
            // an item with LocaleId "pt-br" and Id "10". FullClassName is not compared, so the
            // first match in list order is returned.
            var locale = Convert.ToString(pk[0]);
            var id = Convert.ToString(pk[1]).Trim();
            return Entries.FirstOrDefault(item => item.LocaleId.Equals(locale, StringComparison.InvariantCultureIgnoreCase) && item.Id.Equals(id, StringComparison.InvariantCultureIgnoreCase));
        }


        /// <summary>
        /// Positional access through ElementAt; an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public virtual BrokerItem this[int i] => Entries.ElementAt(i);

        public virtual void Add(BrokerItem item)
        {
            Entries.Add(item);
        }

        public virtual void Remove(BrokerItem item)
        {
            Entries.Remove(item);
        }

        public virtual void Dispose()
        {
            Entries.Clear();
            Entries = null;
        }

        /// <summary>
        /// Cria um nova instancia de DataSet
        /// </summary>
        /// <returns></returns>
        private static DataSet CreateDataSet()
        {
            var ds = new DataSet(@"BROKER");
            #region Define Tabela
            var myDataTable = new DataTable(@"BROKER");
            ds.Tables.Add(myDataTable);
            myDataTable.Columns.Add(@"LocaleId", typeof(string));
            myDataTable.Columns.Add(@"Id", typeof(string));
            myDataTable.Columns.Add(@"Caption", typeof(string));
            myDataTable.Columns.Add(@"FullClassName", typeof(string));
            myDataTable.Columns.Add(@"Assembly", typeof(string));
            myDataTable.Columns.Add(@"Type", typeof(string));
            myDataTable.Columns.Add(@"SubType", typeof(string));
            myDataTable.Columns.Add(@"Published", typeof(string));
            myDataTable.Columns.Add(@"AutoRegister", typeof(bool));
            myDataTable.Columns.Add(@"NotifyRegister", typeof(bool));
            myDataTable.Columns.Add(@"HostClientEnabled", typeof(bool));
            myDataTable.Columns.Add(@"Sliceable", typeof(bool));
            //## define a chave 
            var pk1 = myDataTable.Columns["LocaleId"];
            var pk2 = myDataTable.Columns["Id"];
            var pk3 = myDataTable.Columns["FullClassName"];
            var columnsPk = new DataColumn[3];
            columnsPk[0] = pk1;
            columnsPk[1] = pk2;
            columnsPk[2] = pk3;
            myDataTable.PrimaryKey = columnsPk;
            #endregion

            ds.AcceptChanges();
            return ds;
        }
    }
}
