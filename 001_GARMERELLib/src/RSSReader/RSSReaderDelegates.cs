/*
 * Declares the delegate types that connect the RSS reader's forms, events and data operations;
 * several of them take DataTable or DataRow values straight from the reader's tables.
 */
using System.Data;

namespace GARMEREL.Lib.RSSReader
{
    public delegate void EmptyDelegate();
    public delegate void OnNewMessagesDelegate(DataTable tbNewItens, DataTable tbChannel);
    /// <summary>
    /// Passes every channel field as a string, while the data service takes the same fields as
    /// Object.
    /// </summary>
    public delegate int AddEditChannelDelegate(int idCanal, string urlCanal, string login, string senha, string enviarEmail, string tituloCanal, string sincronizarCanal, string favorito);
    /// <summary>
    /// Returns a bool and hands back tituloCanal through the out parameter.
    /// </summary>
    public delegate bool ValidateChannelDelegate(string urlCanal, string login, string senha, out string tituloCanal);
    public delegate void DeleteChannelDelegate(int idChannel);
    public delegate void UpdateProgressDelegate(int Max, int Value);
    public delegate void UpdatePausedStatusDelegate(bool status);
    public delegate void UpdateTableCanalDelegate(DataTable dt);
    public delegate void UpdateTableItemDelegate(DataTable dt);
    public delegate void SetStatusDelegate(DataRow dr, int status);
    public delegate void SetOrderCategoriaDelegate(string orderCategoria);
    public delegate void SaveConfigDelegate(DataRow drUserConfig);
    public delegate string GetMailToDelegate();
    public delegate string GetPageItemDelegate(DataRow drItem);
}
