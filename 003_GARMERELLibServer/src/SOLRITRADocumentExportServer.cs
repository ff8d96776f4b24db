/*
 * Exports either a table or a chart to a temporary file under the local application data folder
 * and then sends that file to Google Docs or to an ECM store, depending on the parameters.
 * DoReadParams supplies the parameter type, and DoExecute drives the flow. For table sources,
 * Export renders the table through an off-screen DevExpress grid, and ExportToCsv writes the CSV.
 * Whatever happens, the finally block tries to delete the temporary file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DevExpress.XtraGrid;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using GARMEREL.Lib;
using System.IO;
using GARMEREL.Lib.SmartX.Intf;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Criptografia;
using GARMEREL.Lib.Grafico;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Prestation of the service of save a document (possibility to chosoe the browser). 
    /// </summary>
    [SOLRITRAServerInfo("", "")]
    [SOLRITRAServerSecurityInfo("Exportação de Documentos", "G", 0)]
    public class SOLRITRADocumentExportServer : SOLRITRAProcess
    {
        /// <summary>
        /// The framework calls this to get the parameter object that DoExecute later receives.
        /// DoExecute casts it back to SOLRITRAParamsDocumentExport, so both methods must keep using
        /// that type.
        /// </summary>
        protected override void DoReadParams(out SOLRITRAParamsProc paramsProc, object ownerData)
        {
            paramsProc = new SOLRITRAParamsDocumentExport();
        }

        protected override void DoExecute(SOLRITRAParamsProc Params)
        {
            // The temporary folder is built once and later becomes the full file path: the file
            // name and then the extension are appended to this same string.
            String pathLocal = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\GoogleTempFiles\"; 

            try
            {
                var pars = (SOLRITRAParamsDocumentExport)Params;
                if(String.IsNullOrEmpty(pars.FileName))
                    pars.FileName = null;

                if (!Directory.Exists(pathLocal))
                    Directory.CreateDirectory(pathLocal);

                // Slashes and backslashes become underscores so the name cannot point into a
                // subfolder, for example "a/b\c" becomes "a_b_c". With no file name, only the
                // extension is added later, giving a file such as "\GoogleTempFiles\.xls".
                if(!String.IsNullOrEmpty(pars.FileName))
                    pathLocal += pars.FileName.Replace(@"/", @"_").Replace(@"\",@"_");

                // Export returns the path with its extension added; DoExecute keeps that value so
                // the upload and the cleanup in the finally block use the real file.
                if (pars.DataSource is SOLRITRADocumentExportDataSource)
                {
                    DataTable dataSource = ((SOLRITRADocumentExportDataSource)pars.DataSource).GetTable();
                    pathLocal = this.Export(pars, dataSource, pathLocal);
                }
                else if (pars.DataSource is SOLRITRADocumentExportChartSource)
                {
                    var chartSource = (SOLRITRADocumentExportChartSource)pars.DataSource;
                    // The chart image bytes come from the graphics server, looked up by the
                    // chart's key and the current context.
                    IRMSGraficoServer graph = SOLRITRABroker.CreateLocalObject("GlbGraficoServer") as IRMSGraficoServer;
                    byte[] image = graph.GetChartImage(chartSource.CharPrimaryKey, pars.Context);
                    // Any file type other than PNG is saved with a ".jpg" extension.
                    if(pars.FileType == ExportFileType.PNG)
                        pathLocal += ".png";
                    else
                        pathLocal += ".jpg";
                    using (FileStream fs = new FileStream(pathLocal, FileMode.OpenOrCreate))
                    {
                        fs.Write(image, 0, image.Length);
                    }
                }


                // If the destination is neither Google Docs nor ECM, the file is still written
                // here and then deleted in the finally block.
                if (pars.ExportDestination == ExportDestination.GoogleDocs)
                {
                    SOLRITRAGoogleDocsServices googleService = new SOLRITRAGoogleDocsServices(pars.Context);
                    SOLRITRACriptografia str = new SOLRITRACriptografia();
                    // The stored password is decrypted just before the upload. The bare file name,
                    // without the extension, is passed as the document title.
                    googleService.UploadFile(pars.User, str.DecryptStringConn(pars.Password), pathLocal, pars.FileName, pars.Replace);
                }
                else if (pars.ExportDestination == ExportDestination.ECM)
                {
                    // The ECM call takes the file contents as bytes, the on-disk name with its
                    // extension from FileInfo, and the bare name from the parameters. SPUrl is
                    // converted to an integer first.
                    byte[] image = File.ReadAllBytes(pathLocal);
                    RMSECMServices ecmService = new RMSECMServices();
                    FileInfo file = new FileInfo(pathLocal);
                    ecmService.SendSimpleDocument(pars.SPServer, pars.SPPort, pars.SPSite, pars.SPUser, pars.SPPassword,
                        pars.ECMEmpresa, image, file.Name, pars.FileName, SOLRITRAConvert.ToInt32(pars.SPUrl));
                }
            }
            finally
            {
                // This runs on success and on failure, so the temporary file is never kept; errors
                // while deleting are ignored so they cannot hide an earlier exception.
                try
                {
                    if (File.Exists(pathLocal))
                        File.Delete(pathLocal);
                }
                catch { }
            }

        }


        /// <summary>
        /// Only columns whose cpDefaultWidth property converts to true are written, in the table's
        /// column order; other columns are left out of the CSV.
        /// </summary>
        private void ExportToCsv(DataTable DataSource, string fileName)
        {
            List<string> lista = new List<string>();
            foreach (DataColumn coluna in DataSource.Columns)
            {
                if (Convert.ToBoolean(DataProps.GetProps(coluna, ColProps.cpDefaultWidth)))
                    lista.Add(coluna.ColumnName);
            }
            SOLRITRAExportToCSV.Execute(DataSource, lista.ToArray(), fileName);
        }

        /// <summary>
        /// Salva a grid para arquivo
        /// </summary>
        /// <param name="pars"></param>
        /// <param name="DataSource"></param>
        /// <param name="path"></param>
        private string Export(SOLRITRAParamsDocumentExport pars, DataTable DataSource, string path)
        {
            var dataSource = ((SOLRITRADocumentExportDataSource)pars.DataSource);

            // The grid, view and host panel exist only for this export and are disposed when the
            // block ends.
            using (GridControl grid = new GridControl())
            using (GridView view = new GridView(grid))
            using (UserControl panel = new UserControl())
            {
                grid.MainView =  view;
                //Colocando a fonte de dados
                grid.DataSource = DataSource;
                
                // The grid has to be parented and shown before the layout restore below, as the
                // existing note on ForceInitialize explains.
                grid.Parent = panel;
                grid.Refresh();
                panel.Show();
                grid.ForceInitialize(); //força a inicialização do controle, evita exception SaveLayoutToStream 

                //Caso esteja salvo (true) o layout da grid, restaura como estava
                if (dataSource.GridLayout != null && dataSource.GridLayout.Length > 0)
                {
                    using (MemoryStream str = new MemoryStream(dataSource.GridLayout))
                    {
                        view.RestoreLayoutFromStream(str, DevExpress.Utils.OptionsLayoutBase.FullLayout);
                    }
                }

                // Best widths are computed after the saved layout is restored, so they replace any
                // widths stored in that layout.
                view.OptionsPrint.AutoWidth = false;
                //Calcula o tamanho de cada coluna
                foreach (GridColumn column in view.Columns)
                    column.Width = view.CalcColumnBestWidth(column);
                
                //export options
                DevExpress.Export.ExportSettings.DefaultExportType = DevExpress.Export.ExportType.Default;



                // Each case adds the extension, removes any earlier file at that path and then
                // writes the export. A file type not listed leaves the path without an extension
                // and writes no file.
                switch (pars.FileType)
                {
                    // DefaultExportType is a static DevExpress setting. It is set to Default
                    // before the switch and changed to WYSIWYG only for the XLS and XLSX exports.
                    case ExportFileType.XLS:
                        path += ".xls";
                        this.VerifyFileExists(path);
                        DevExpress.Export.ExportSettings.DefaultExportType = DevExpress.Export.ExportType.WYSIWYG;
                        view.ExportToXls(path);
                        break;
                    case ExportFileType.CSV:
                        path += ".csv";
                        this.VerifyFileExists(path);
                        this.ExportToCsv(DataSource, path);
                        break;
                    case ExportFileType.RTF:
                        path += ".rtf";
                        this.VerifyFileExists(path);
                        view.ExportToRtf(path);
                        break;
                    case ExportFileType.TXT:
                        path += ".txt";
                        this.VerifyFileExists(path);
                        view.ExportToText(path);
                        break;
                    case ExportFileType.PDF:
                        path += ".pdf";
                        this.VerifyFileExists(path);
                        view.ExportToPdf(path);
                        break;
                    case ExportFileType.XLSX:
                        path += ".xlsx";
                        this.VerifyFileExists(path);
                        DevExpress.Export.ExportSettings.DefaultExportType = DevExpress.Export.ExportType.WYSIWYG;
                        view.ExportToXlsx(path);
                        break;
                }
            }
            return path;

        }

        /// <summary>
        /// Verifica se o arquivo já existe ou não. Caso exista deleta o mesmo.
        /// </summary>
        /// <param name="path"></param>
        private void VerifyFileExists(String path)
        {
            // Deletes a leftover file before each export writes to the same path. If the delete
            // fails, the error is ignored.
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch { }
        }
    }
}
