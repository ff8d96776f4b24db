/*
 * Attaches display metadata to the tables of the RSS reader data set: resource captions, hidden
 * columns, maximum lengths, a display width, and the id column of several tables. The constructor
 * does all the work and expects every named table and column to exist. The uppercase table names
 * still find tables such as RSSItemView, because DataSet table lookup falls back to a
 * case-insensitive match.
 */
using System.Data;
using GARMEREL.Lib;
using GARMEREL.Lib.Properties;

namespace GARMEREL.Lib.RSSReader
{
    public class RMSRSSReaderProps : DataSetProperties
    {
        public RMSRSSReaderProps(DataSet dataSet)
        {
            //RSSItemView
            DataTable dataTable = dataSet.Tables["RSSITEMVIEW"];
            DataProps.SetProps(dataTable, TabProps.Caption, Resources.SLibCaptionRSSItemView);
            DataProps.SetProps(dataTable, "IDCANAL", ColProps.Visible, false);
            DataProps.SetProps(dataTable, "IDITEM", ColProps.Visible, false);
            // MaxLength 100 for TITULO here and 500 for URL and DESCRICAO match the lengths to
            // which fillItens truncates new items.
            DataProps.SetProps(dataTable, "TITULO", ColProps.Caption, Resources.SLibCaptionRSSItemView_TITULO, ColProps.MaxLength, 100);
            DataProps.SetProps(dataTable, "URL", ColProps.Visible, false, ColProps.MaxLength, 500);
            DataProps.SetProps(dataTable, "DESCRICAO", ColProps.Visible, false, ColProps.MaxLength, 500);
            DataProps.SetProps(dataTable, "DATAPUBLICACAO", ColProps.Caption, Resources.SLibCaptionRSSItemView_DATAPUBLICACAO, ColProps.DisplayWidth, 110);
            DataProps.SetProps(dataTable, "STATUS", ColProps.Visible, false);
            // GUID is only hidden; the reader class never fills it.
            DataProps.SetProps(dataTable, "GUID", ColProps.Visible, false);

            //RSSCanalView
            dataTable = dataSet.Tables["RSSCANALVIEW"];
            DataProps.SetProps(dataTable, TabProps.Caption, Resources.SLibCaptionRSSCanalView);
            DataProps.SetProps(dataTable, "IDCANAL", ColProps.Visible, false);
            // Limits the channel title to 100 characters, the same width used for item titles.
            DataProps.SetProps(dataTable, "TITULO", ColProps.MaxLength, 100);
            DataProps.SetProps(dataTable, "URLCANAL", ColProps.MaxLength, 500);
            DataProps.SetProps(dataTable, "DESCRICAO", ColProps.MaxLength, 500, ColProps.Visible, false);
            DataProps.SetProps(dataTable, "IMAGEMTITULO", ColProps.Visible, false);
            DataProps.SetProps(dataTable, "IMAGEMURL", ColProps.Visible, false);
            DataProps.SetProps(dataTable, "IMAGEMLINK", ColProps.Visible, false);
            // SIGNURL holds the subscribed URL copied from URLCANAL when channels are loaded, but
            // its MaxLength here is 100, not 500.
            DataProps.SetProps(dataTable, "SIGNURL", ColProps.Visible, false, ColProps.MaxLength, 100);

            //GCANALRSSVIEW
            dataTable = dataSet.Tables["GCANALRSSVIEW"];
            // Unlike the other tables, this one uses TITULO as its id column.
            DataProps.SetProps(dataTable, TabProps.Caption, Resources.SLibCaptionCanalRSSView, TabProps.Id, "TITULO");

            DataProps.SetProps(dataTable, "CODCOLIGADA", ColProps.Visible, false);
            DataProps.SetProps(dataTable, "ID", ColProps.Caption, Resources.SLibCaptionCanalRSSView_Codigo);
            DataProps.SetProps(dataTable, "TITULO", ColProps.Caption, Resources.SLibCaptionCanalRSSView_Titulo, ColProps.MaxLength, 100);
            DataProps.SetProps(dataTable, "DESCRICAO", ColProps.Caption, Resources.SLibCaptionCanalRSSView_Descricao, ColProps.MaxLength, 500);
            DataProps.SetProps(dataTable, "URL", ColProps.Visible, false);
            DataProps.SetProps(dataTable, "IDIMAGEM", ColProps.Visible, false);
            DataProps.SetProps(dataTable, "IMAGEM", ColProps.Visible, false);

            //GRSSCANALUSUARIO
            dataTable = dataSet.Tables["GRSSCANALUSUARIO"];
            // The channel table is identified by IDCANAL, the value that item rows use to point to
            // their channel.
            DataProps.SetProps(dataTable, TabProps.Id, "IDCANAL");

            DataProps.SetProps(dataTable, "IDCANAL", ColProps.Visible, false);
            DataProps.SetProps(dataTable, "CODUSUARIO", ColProps.Visible, false, ColProps.MaxLength, 20);
            DataProps.SetProps(dataTable, "URLCANAL", ColProps.Visible, false, ColProps.MaxLength, 500);
            DataProps.SetProps(dataTable, "LOGIN", ColProps.Visible, false, ColProps.MaxLength, 50);
            // SENHA holds the encrypted password sent by AddEditChannel, so the 100-character
            // limit applies to the encrypted text.
            DataProps.SetProps(dataTable, "SENHA", ColProps.Visible, false, ColProps.MaxLength, 100);
            DataProps.SetProps(dataTable, "ENVIAREMAIL", ColProps.Visible, false);
            DataProps.SetProps(dataTable, "TITULOCANAL", ColProps.Visible, false, ColProps.MaxLength, 100);
            DataProps.SetProps(dataTable, "SINCRONIZARCANAL", ColProps.Visible, false);

            //GRSSCONFIGUSUARIO
            dataTable = dataSet.Tables["GRSSCONFIGUSUARIO"];
            // One configuration row per user, keyed by CODUSUARIO.
            DataProps.SetProps(dataTable, TabProps.Id, "CODUSUARIO");
            DataProps.SetProps(dataTable, "CODUSUARIO", ColProps.Visible, false, ColProps.MaxLength, 20);
            DataProps.SetProps(dataTable, "TEMPOREFRESH", ColProps.Visible, false);
            DataProps.SetProps(dataTable, "TEMPOPOPUP", ColProps.Visible, false);
            DataProps.SetProps(dataTable, "PROXYENDERECO", ColProps.Visible, false, ColProps.MaxLength, 50);
            DataProps.SetProps(dataTable, "PROXYPORTA", ColProps.Visible, false);
            DataProps.SetProps(dataTable, "INICIARAOLOGAR", ColProps.Visible, false);

            //GRSSITEMUSUARIO
            dataTable = dataSet.Tables["GRSSITEMUSUARIO"];
            // Item rows are identified by the IDITEM returned from the server insert.
            DataProps.SetProps(dataTable, TabProps.Id, "IDITEM");

            DataProps.SetProps(dataTable, "IDITEM", ColProps.Visible, false);
            DataProps.SetProps(dataTable, "CODUSUARIO", ColProps.Visible, false, ColProps.MaxLength, 20);
            DataProps.SetProps(dataTable, "STATUS", ColProps.Visible, false);
            DataProps.SetProps(dataTable, "IDCANAL", ColProps.Visible, false);
            DataProps.SetProps(dataTable, "URL", ColProps.Visible, false, ColProps.MaxLength, 500);
            DataProps.SetProps(dataTable, "TITULO", ColProps.Visible, false, ColProps.MaxLength, 100);
            DataProps.SetProps(dataTable, "DESCRICAO", ColProps.Visible, false, ColProps.MaxLength, 500);
            DataProps.SetProps(dataTable, "DATAPUBLICACAO", ColProps.Visible, false);
        }
    }
}
