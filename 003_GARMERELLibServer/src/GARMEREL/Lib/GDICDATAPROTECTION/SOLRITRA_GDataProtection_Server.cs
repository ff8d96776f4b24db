using GARMEREL.Lib.Data.ORM;

namespace GARMEREL.Lib.GDICDATAPROTECTION
{
    /// <summary>
    /// Classe de mapeamento do objeto GDICDATAPROTECTION na base de dados
    /// Criado em 05/09/2023 : DB Table mapping class created from SOLRITRAObjectCreator
    /// </summary>
    public class GDICDATAPROTECTION : SOLRITRABaseORMDataModel
    {
        public int Id { get; set; }
        public string ClassName { get; set; }
        public string CodSistema { get; set; }
        public string Tabela { get; set; }
        public string Coluna { get; set; }
        public int CodEnquadramento { get; set; }
        public string DescricaoEnquadramento { get; set; }
        public string JustificativaColeta { get; set; }
        public short Controle { get; set; }
    }
}

namespace GARMEREL.Lib.GDIC
{
    /// <summary>
    /// Classe de mapeamento do objeto GDIC na base de dados
    /// Criado em 28/08/2023 : DB Table mapping class created from SOLRITRAObjectCreator
    /// </summary>
    public class GDIC : SOLRITRABaseORMDataModel
    {
        public string Tabela { get; set; }
        public string Coluna { get; set; }
    }
}
