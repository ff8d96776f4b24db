using GARMEREL.Lib.Data.ORM;
using System;

namespace GARMEREL.Lib.GModulo
{
    /// <summary>
    /// Classe de mapeamento do objeto GMODULO na base de dados.
    /// Criado em 31/03/2015 utilizando a ferramenta SOLRITRAObjCreator. 
    /// </summary>
    public class GMODULO : SOLRITRABaseORMDataModel
    {
        public string    Classname      { get; set; }
        public int?      Loadorder      { get; set; }
        public string    Modulecaption  { get; set; }
        public int       Active         { get; set; }
        public int?      Idsegmento     { get; set; }
        public string    Codsistema     { get; set; }
        public string    Reccreatedby   { get; set; }
        public DateTime? Reccreatedon   { get; set; }
        public string    Recmodifiedby  { get; set; }
        public DateTime? Recmodifiedon  { get; set; }
        public string    Permissoes     { get; set; }
    }
}
