/*
 * Stores images as byte arrays in a "$IMAGES" table inside a DataSet supplied by the caller, keyed
 * by group and id, with a hint text and an insertion index on each row. Setters turn an Image into
 * bytes with ImageConverter, and SetData creates the table on the first write. SetData then adds
 * or updates the row, or deletes it when both image and hint are empty, and commits with
 * AcceptChanges. Getters scan the rows one by one and convert the bytes back. Overloads without a
 * group use the empty group, and conversion failures are logged and return null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Runtime.Serialization;
using GARMEREL.Lib.Monitoring.Tracklog;

namespace GARMEREL.Lib
{
    using static GARMEREL.Lib.TargetLog.RmLib;

    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class DataImages
    {
        [DataMember]
        private const string _tableName = "$IMAGES";

        [DataMember]
        private DataSet _dataSet = null;

        public DataImages(DataSet dataSet)
        {
            _dataSet = dataSet;
        }

        protected DataTable Table
        {
            get
            {
                return _dataSet.Tables[_tableName];
            }
        }

        protected bool CheckDataTable()
        {
            return (_dataSet != null) && _dataSet.Tables.Contains(_tableName);
        }

        protected void CreateDataTable()
        {
            // The table is created only when missing, so repeated writes keep the existing rows
            // and columns.
            if (!CheckDataTable())
            {
                DataTable table = _dataSet.Tables.Add(_tableName);

                table.Columns.Add("GROUP", typeof(string));
                table.Columns.Add("ID", typeof(string));
                table.Columns.Add("IMAGE", typeof(byte[]));
                table.Columns.Add("HINT", typeof(string));
                table.Columns.Add("INDEX", typeof(int));
            }
        }

        protected byte[] ConvertToByteArray(object image)
        {
            try
            {
                ImageConverter converter = new ImageConverter();
                // On failure the error is logged and null is returned, and SetData then treats
                // that as no image.
                return (byte[])converter.ConvertTo(image, typeof(byte[]));
            }
            catch (Exception e)
            {
                SOLRITRATracklog.Error(LogOption.UseClientConfig, Lib.DataProps, "Ocorreu um erro ao converter a imagem", e);
                return null;
            }
        }

        protected Image ConvertToImage(byte[] image)
        {
            try
            {
                ImageConverter converter = new ImageConverter();
                return (Image)converter.ConvertFrom(image);
            }
            catch (Exception e)
            {
                SOLRITRATracklog.Error(LogOption.UseClientConfig, Lib.DataProps, "Ocorreu um erro ao converter a imagem", e);
                return null;
            }
        }

        protected DataRow GetDataRow(string group, object id)
        {
            if (CheckDataTable())
            {
                foreach (DataRow row in Table.Rows)
                {
                    // Group is compared case-insensitively and id case-sensitively, after both are
                    // converted to strings; e.g. group "Icons" matches "ICONS", but id "a" does
                    // not match "A". The first matching row wins.
                    if ((String.Compare(Convert.ToString(row["GROUP"]), group, true) == 0) && (String.Compare(Convert.ToString(row["ID"]), Convert.ToString(id)) == 0))
                    {
                        return row;
                    }
                }
            }

            return null;
        }

        public Image this[string group, object id]
        {
            get
            {
                return GetImage(group, id);
            }
            set
            {
                try
                {
                    // Cloning keeps the stored bytes apart from the caller's Image. A null value
                    // makes Clone throw, which is only logged, so assigning null removes nothing.
                    SetImage(group, id, (Image)value.Clone());
                }
                catch (Exception e)
                {
                    SOLRITRATracklog.Error(LogOption.UseClientConfig, Lib.DataProps, "Ocorreu um erro ao converter a imagem", e);
                }
            }
        }

        public Image this[object id]
        {
            get
            {
                return GetImage(id);
            }
            set
            {
                try
                {
                    SetImage(id, (Image)value.Clone());
                }
                catch (Exception e)
                {
                    SOLRITRATracklog.Error(LogOption.UseClientConfig, Lib.DataProps, "Ocorreu um erro ao converter a imagem", e);
                }
            }
        }

        public int Count
        {
            get
            {
                // Returns 0 when the table has not been created yet.
                return CheckDataTable() ? Table.Rows.Count : 0;
            }
        }

        protected void SetData(string group, object id, byte[] image, string hint)
        {
            CreateDataTable();

            var row = GetDataRow(group, id);

            // A row survives if it has either an image or a hint; e.g. SetImage(id, null) on a row
            // with hint "x" keeps the row with IMAGE null, but with an empty hint it deletes the
            // row.
            if ((image != null) || (!string.IsNullOrEmpty(hint)))
            {
                if (row == null)
                {
                    row = Table.NewRow();
                    row["GROUP"] = group;
                    row["ID"] = Convert.ToString(id);
                    // INDEX is the row count before the add, so the first row gets 0 and the
                    // second 1. Rows are not renumbered after a delete.
                    row["INDEX"] = Table.Rows.Count;
                }

                row["IMAGE"] = image;
                row["HINT"] = hint;


                // A new row stays Detached until it is added here, while an existing row is
                // already in the table and only gets updated.
                if (row.RowState == DataRowState.Detached)
                    Table.Rows.Add(row);
            }
            else
            {
                if (row != null)
                    row.Delete();
            }

            // Committing removes deleted rows from Rows at once, so Count and the later scans no
            // longer see them.
            Table.AcceptChanges();
        }

        public void SetImage(string group, object id, byte[] image)
        {
            // Passing the current hint back in keeps it while the image is replaced.
            SetData(group, id, image, GetHint(group, id));
        }

        public void SetImage(object id, byte[] image)
        {
            SetImage("", id, image);
        }

        public void SetImage(string group, object id, Image image)
        {
            SetImage(group, id, ConvertToByteArray(image));
        }

        public void SetImage(object id, Image image)
        {
            SetImage("", id, image);
        }

        public void SetHint(string group, object id, string hint)
        {
            // Likewise, the current image bytes are kept while only the hint changes.
            SetData(group, id, GetBinary(group, id), hint);
        }

        public void SetHint(object id, string hint)
        {
            SetHint("", id, hint);
        }

        public void Remove(string group, object id)
        {
            var dataRow = GetDataRow(group, id);
            if (dataRow != null)
            {
                dataRow.Delete();
                // Commits right away so the deleted row leaves Rows, matching SetData.
                Table.AcceptChanges();
            }
        }

        public void Remove(object id)
        {
            Remove("", id);
        }

        public byte[] GetBinary(string group, object id)
        {
            var dataRow = GetDataRow(group, id);
            if (dataRow != null)
                return dataRow["IMAGE"] as byte[];

            return null;
        }

        public byte[] GetBinary(object id)
        {
            return GetBinary("", id);
        }

        public Image GetImage(string group, object id)
        {
            byte[] image = this.GetBinary(group, id);
            if (image != null)
                return ConvertToImage(image);

            return null;
        }

        public Image GetImage(object id)
        {
            return GetImage("", id);
        }

        public Dictionary<object, Image> GetGroupImages(string group)
        {
            Dictionary<object, Image> images = new Dictionary<object, Image>();

            if (CheckDataTable())
            {
                foreach (DataRow row in Table.Rows)
                {
                    if (String.Compare(Convert.ToString(row["GROUP"]), group, true) == 0)
                    {
                        string id = Convert.ToString(row["ID"]);
                        if (!images.ContainsKey(id))
                            images.Add(id, ConvertToImage(row["IMAGE"] as byte[]));
                    }
                }
            }

            return images;
        }

        public string GetHint(string group, object id)
        {
            DataRow dataRow = GetDataRow(group, id);
            if (dataRow != null)
                return Convert.ToString(dataRow["HINT"]);
            
            return "";
        }

        public string GetHint(object id)
        {
            return GetHint("", id);
        }
    }
}
