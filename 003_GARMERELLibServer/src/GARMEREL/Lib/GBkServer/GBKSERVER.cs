/*
 * Maps one row of the table behind GBKSERVER to typed properties: description, language, system
 * code, type, class and assembly names, record limit, paging settings, and creation and
 * modification audit fields.
 */
using GARMEREL.Lib.Data.ORM;
using System;

namespace GARMEREL.Lib.GBkServer
{
    /// <summary>
    /// Classe de mapeamento do objeto GBKSERVER na base de dados
    /// Criado em 11/03/2015 : DB Table mapping class created from SOLRITRAObjectCreator
    /// </summary>
    public class GBKSERVER : SOLRITRABaseORMDataModel, IGBKSERVER_GET
    {
        public string    Idserver              { get; set; }
        public string    Descricao             { get; set; }
        public string    Idioma                { get; set; }
        public string    Codsistema            { get; set; }
        public string    Tipo                  { get; set; }
        /// <summary>
        /// Nullable ints let a NULL column load as null instead of being forced to zero.
        /// </summary>
        public int?      Registroautomatico    { get; set; }
        public int?      Notificarregistro     { get; set; }
        public string    Nomeclasse            { get; set; }
        public string    Nomeassembly          { get; set; }
        public int?      Nummaxregs            { get; set; }
        /// <summary>
        /// The audit fields are nullable, so rows without creator or modifier data still load.
        /// </summary>
        public string    Reccreatedby          { get; set; }
        public DateTime? Reccreatedon          { get; set; }
        public string    Recmodifiedby         { get; set; }
        public DateTime? Recmodifiedon         { get; set; }
        public string    Usapaginacao          { get; set; }
        public int?      Tamanhopagina         { get; set; }

    }
}
