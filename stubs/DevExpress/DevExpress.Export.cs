// Stand-in de DevExpress.Export e DevExpress.Utils.OptionsLayoutBase (DevExpress.Data/DevExpress.Utils, DevExpress
// WinForms), pacotes que nenhum registro serve. Só o que SOLRITRADocumentExportServer usa: o tipo de exportação
// padrão, lido pelas exportações da GridView do stand-in de DevExpress.XtraGrid (WYSIWYG mantém a ordem das
// colunas da grid), e a opção de layout completo de RestoreLayoutFromStream.
namespace DevExpress.Export
{
    public enum ExportType
    {
        Default,
        WYSIWYG
    }

    public static class ExportSettings
    {
        public static ExportType DefaultExportType { get; set; }
    }
}

namespace DevExpress.Utils
{
    /// <summary>Opções de layout restauradas por GridView.RestoreLayoutFromStream.</summary>
    public class OptionsLayoutBase
    {
        /// <summary>Layout completo (todas as colunas e suas propriedades).</summary>
        public static readonly OptionsLayoutBase FullLayout = new OptionsLayoutBase();
    }
}
