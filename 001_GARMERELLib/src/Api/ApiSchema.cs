/*
 * Root of a schema: title, version and identifier, plus top-level fields and groups whose lists
 * start empty, so callers can add to them without a null check.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;


namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema", true)]
    public class ApiSchema
    {
        public string Title { get; set; }
        public string Version { get; set; }
        public string Identifier { get; set; }
        public List<ApiField> Fields { get; set; } = new List<ApiField>();
        public List<ApiGroup> Groups { get; set; } = new List<ApiGroup>();
    }
}
