// Stand-in de DevExpress.XtraGrid (GridControl, GridView, GridColumn; DevExpress WinForms), pacote que nenhum
// registro serve. Só os membros que SOLRITRADocumentExportServer chama: a grid liga-se a um DataTable, a view
// cria uma coluna por coluna da tabela (título = Caption), restaura do layout XML do DevExpress a visibilidade,
// a ordem, a largura e o título das colunas, calcula a largura das colunas pelo texto e exporta as colunas
// visíveis para texto (tabulado), RTF (tabela), XLS (planilha XML 2003), XLSX (Office Open XML) e PDF (texto).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControl : Control
    {
        public object DataSource { get; set; }

        public GridView MainView { get; set; }

        /// <summary>Cria as colunas da view principal a partir da fonte de dados.</summary>
        public void ForceInitialize()
        {
            if (MainView != null)
                MainView.PopulateColumns();
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        public string FieldName { get; set; }

        public string Caption { get; set; }

        public bool Visible { get; set; } = true;

        public int VisibleIndex { get; set; }

        public int Width { get; set; } = 75;
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridOptionsPrint
    {
        public bool AutoWidth { get; set; } = true;
    }

    public class GridView : IDisposable
    {
        private readonly GridControl _grid;
        private readonly List<GridColumn> _columns = new List<GridColumn>();

        public GridView(GridControl grid)
        {
            _grid = grid;
        }

        public GridOptionsPrint OptionsPrint { get; } = new GridOptionsPrint();

        public IList<GridColumn> Columns
        {
            get
            {
                if (_columns.Count == 0)
                    PopulateColumns();
                return _columns;
            }
        }

        private DataTable Table
        {
            get
            {
                DataTable table = _grid.DataSource as DataTable;
                if (table == null && _grid.DataSource is DataView)
                    table = ((DataView)_grid.DataSource).Table;
                return table;
            }
        }

        internal void PopulateColumns()
        {
            _columns.Clear();
            if (Table == null)
                return;
            foreach (DataColumn column in Table.Columns)
                _columns.Add(new GridColumn { FieldName = column.ColumnName, Caption = column.Caption, VisibleIndex = _columns.Count });
        }

        /// <summary>
        /// Restaura as colunas do layout XML gravado pelo DevExpress (XtraSerializer): em "Columns", cada item com
        /// FieldName, Visible, VisibleIndex, Width e Caption.
        /// </summary>
        public void RestoreLayoutFromStream(Stream stream, DevExpress.Utils.OptionsLayoutBase options)
        {
            // The options argument is ignored, and only the FieldName, Visible, VisibleIndex,
            // Width and Caption items of each column are read. DevExpress uses the options to
            // choose what to restore and also restores the view's other layout settings.
            XDocument layout = XDocument.Load(stream);
            XElement columnsNode = layout.Descendants("property").FirstOrDefault(p => (string)p.Attribute("name") == "Columns");
            if (columnsNode == null)
                return;
            foreach (XElement item in columnsNode.Elements("property"))
            {
                Dictionary<string, string> values = item.Elements("property").ToDictionary(p => (string)p.Attribute("name"), p => p.Value);
                string fieldName;
                if (!values.TryGetValue("FieldName", out fieldName))
                    continue;
                GridColumn column = Columns.FirstOrDefault(c => string.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase));
                if (column == null)
                    continue;
                string value;
                if (values.TryGetValue("Visible", out value))
                    column.Visible = bool.Parse(value);
                if (values.TryGetValue("VisibleIndex", out value))
                    column.VisibleIndex = int.Parse(value, CultureInfo.InvariantCulture);
                if (values.TryGetValue("Width", out value))
                    column.Width = int.Parse(value, CultureInfo.InvariantCulture);
                if (values.TryGetValue("Caption", out value))
                    column.Caption = value;
            }
        }

        /// <summary>Largura (em pixels, 7 por caractere) do maior texto da coluna, título incluído.</summary>
        public int CalcColumnBestWidth(GridColumn column)
        {
            // Width is estimated as 7 pixels per character plus 10, where DevExpress measures the
            // painted text with the column's font. For example, a longest text of 12 characters
            // gives 12 * 7 + 10 = 94.
            int chars = (column.Caption ?? column.FieldName).Length;
            if (Table != null)
                foreach (DataRow row in Table.Rows)
                    chars = Math.Max(chars, CellText(row, column).Length);
            return chars * 7 + 10;
        }

        private List<GridColumn> VisibleColumns()
        {
            IEnumerable<GridColumn> columns = Columns.Where(c => c.Visible && c.VisibleIndex >= 0);
            if (DevExpress.Export.ExportSettings.DefaultExportType == DevExpress.Export.ExportType.WYSIWYG)
                columns = columns.OrderBy(c => c.VisibleIndex);
            return columns.ToList();
        }

        private IEnumerable<DataRow> Rows()
        {
            return Table == null ? Enumerable.Empty<DataRow>() : Table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted);
        }

        private static string CellText(DataRow row, GridColumn column)
        {
            return Convert.ToString(row[column.FieldName], CultureInfo.CurrentCulture);
        }

        #region Exportação

        public void ExportToText(string path)
        {
            List<GridColumn> columns = VisibleColumns();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Join("\t", columns.Select(c => c.Caption)));
            foreach (DataRow row in Rows())
                sb.AppendLine(string.Join("\t", columns.Select(c => CellText(row, c))));
            File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Writes a plain RTF table with one Calibri font, bold only in the header row, and cell
        /// widths of Width * 15 twips. DevExpress exports the grid with its appearance and
        /// formatting.
        /// </summary>
        public void ExportToRtf(string path)
        {
            List<GridColumn> columns = VisibleColumns();
            StringBuilder sb = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Calibri;}}\f0\fs20 ");
            Action<IEnumerable<string>, bool> writeRow = (cells, bold) =>
            {
                sb.Append(@"\trowd");
                int right = 0;
                foreach (GridColumn c in columns)
                    sb.Append(@"\cellx").Append(right += c.Width * 15);
                foreach (string cell in cells)
                    sb.Append(@"\intbl").Append(bold ? @"\b " : " ").Append(RtfEscape(cell)).Append(bold ? @"\b0\cell " : @"\cell ");
                sb.Append(@"\row ");
            };
            writeRow(columns.Select(c => c.Caption), true);
            foreach (DataRow row in Rows())
                writeRow(columns.Select(c => CellText(row, c)), false);
            sb.Append("}");
            File.WriteAllText(path, sb.ToString(), Encoding.ASCII);
        }

        private static string RtfEscape(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in text)
            {
                if (ch == '\\' || ch == '{' || ch == '}') sb.Append('\\').Append(ch);
                else if (ch > 127) sb.Append(@"\u").Append((short)ch).Append('?');
                else sb.Append(ch);
            }
            return sb.ToString();
        }

        /// <summary>Planilha XML do Excel 2003 (SpreadsheetML), que o Excel abre como .xls.</summary>
        public void ExportToXls(string path)
        {
            // Writes SpreadsheetML XML text, while DevExpress's ExportToXls produces the binary
            // Excel format.
            List<GridColumn> columns = VisibleColumns();
            XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
            Func<object, XElement> cell = value =>
            {
                bool number = value is IConvertible && !(value is string) && !(value is DateTime) && !(value is bool) && !(value is char);
                return new XElement(ss + "Cell", new XElement(ss + "Data", new XAttribute(ss + "Type", number ? "Number" : "String"),
                    number ? Convert.ToString(value, CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.CurrentCulture)));
            };
            XElement table = new XElement(ss + "Table",
                columns.Select(c => new XElement(ss + "Column", new XAttribute(ss + "Width", c.Width))),
                new XElement(ss + "Row", columns.Select(c => cell(c.Caption))),
                Rows().Select(r => new XElement(ss + "Row", columns.Select(c => cell(r[c.FieldName] == DBNull.Value ? string.Empty : r[c.FieldName])))));
            XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XProcessingInstruction("mso-application", "progid=\"Excel.Sheet\""),
                new XElement(ss + "Workbook", new XAttribute(XNamespace.Xmlns + "ss", ss),
                    new XElement(ss + "Worksheet", new XAttribute(ss + "Name", "Sheet1"), table)));
            doc.Save(path);
        }

        /// <summary>Pasta de trabalho Office Open XML com uma planilha (células de texto e números).</summary>
        public void ExportToXlsx(string path)
        {
            List<GridColumn> columns = VisibleColumns();
            StringBuilder sheet = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>");
            Action<IEnumerable<object>> writeRow = cells =>
            {
                sheet.Append("<row>");
                foreach (object value in cells)
                {
                    bool number = value is IConvertible && !(value is string) && !(value is DateTime) && !(value is bool) && !(value is char) && value != DBNull.Value;
                    if (number)
                        sheet.Append("<c><v>").Append(Convert.ToString(value, CultureInfo.InvariantCulture)).Append("</v></c>");
                    else
                        sheet.Append("<c t=\"inlineStr\"><is><t>").Append(SecurityElement.Escape(Convert.ToString(value, CultureInfo.CurrentCulture))).Append("</t></is></c>");
                }
                sheet.Append("</row>");
            };
            writeRow(columns.Select(c => (object)c.Caption));
            foreach (DataRow row in Rows())
                writeRow(columns.Select(c => row[c.FieldName]));
            sheet.Append("</sheetData></worksheet>");

            using (FileStream fs = new FileStream(path, FileMode.Create))
            using (ZipArchive zip = new ZipArchive(fs, ZipArchiveMode.Create))
            {
                Action<string, string> add = (name, content) =>
                {
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
                        writer.Write(content);
                };
                add("[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
                add("_rels/.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                add("xl/workbook.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                add("xl/_rels/workbook.xml.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
                add("xl/worksheets/sheet1.xml", sheet.ToString());
            }
        }

        /// <summary>PDF de uma página por 60 linhas, em Courier (fonte padrão do PDF), colunas alinhadas.</summary>
        public void ExportToPdf(string path)
        {
            // Writes monospaced Courier text lines padded to the widest cell of each column, with
            // 60 lines per A4 page. DevExpress renders the grid as it is drawn, with its fonts,
            // borders and formatting.
            List<GridColumn> columns = VisibleColumns();
            List<string[]> table = new List<string[]> { columns.Select(c => c.Caption ?? c.FieldName).ToArray() };
            table.AddRange(Rows().Select(r => columns.Select(c => CellText(r, c)).ToArray()));
            int[] widths = columns.Select((c, i) => table.Max(r => r[i].Length)).ToArray();
            List<string> lines = table.Select(r => string.Join("  ", r.Select((cell, i) => cell.PadRight(widths[i])))).ToList();

            List<string> objects = new List<string> { null, null, "<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>" };
            List<int> pageIds = new List<int>();
            for (int start = 0; start == 0 || start < lines.Count; start += 60)
            {
                StringBuilder content = new StringBuilder("BT /F1 8 Tf 20 810 Td 11 TL");
                foreach (string line in lines.Skip(start).Take(60))
                    content.Append(" (").Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '");
                content.Append(" ET");
                objects.Add(string.Format("<< /Length {0} >>\nstream\n{1}\nendstream", Encoding.GetEncoding(28591).GetByteCount(content.ToString()), content));
                objects.Add(string.Format("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {0} 0 R >>", objects.Count));
                pageIds.Add(objects.Count);
            }
            objects[0] = "<< /Type /Catalog /Pages 2 0 R >>";
            objects[1] = string.Format("<< /Type /Pages /Kids [{0}] /Count {1} >>", string.Join(" ", pageIds.Select(id => id + " 0 R")), pageIds.Count);

            Encoding encoding = Encoding.GetEncoding(28591);
            using (MemoryStream pdf = new MemoryStream())
            {
                Action<string> write = text => { byte[] bytes = encoding.GetBytes(text); pdf.Write(bytes, 0, bytes.Length); };
                write("%PDF-1.4\n");
                List<long> offsets = new List<long>();
                for (int i = 0; i < objects.Count; i++)
                {
                    offsets.Add(pdf.Position);
                    write(string.Format("{0} 0 obj\n{1}\nendobj\n", i + 1, objects[i]));
                }
                long xref = pdf.Position;
                write(string.Format("xref\n0 {0}\n0000000000 65535 f \n", objects.Count + 1));
                foreach (long offset in offsets)
                    write(offset.ToString("D10") + " 00000 n \n");
                write(string.Format("trailer\n<< /Size {0} /Root 1 0 R >>\nstartxref\n{1}\n%%EOF\n", objects.Count + 1, xref));
                File.WriteAllBytes(path, pdf.ToArray());
            }
        }

        #endregion

        /// <summary>
        /// Releases nothing, unlike DevExpress's GridView, which frees its resources on Dispose.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
