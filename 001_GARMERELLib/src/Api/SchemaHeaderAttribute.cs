/*
 * Class-level attribute carrying a schema's title, version and identifier. It is obsolete with a
 * warning only, and each class can carry it once, since AllowMultiple is left at false.
 */
using System;
using Newtonsoft.Json;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes", false)]
    [AttributeUsage(AttributeTargets.Class)]
    public class SchemaHeaderAttribute : Attribute
    {
        public string Title { get; set; }
        public string Version { get; set; }
        public string Identifier { get; set; }

        public SchemaHeaderAttribute(string title, string version, string identifier)
        {
            Title = title;
            Version = version;
            Identifier = identifier;
        }
    }
}
