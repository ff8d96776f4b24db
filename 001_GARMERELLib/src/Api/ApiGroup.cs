/*
 * Groups fields under a title and key for schema output. A group shows as a tab unless
 * ComponentType is changed, its Fields list starts empty, and Order is omitted from the JSON when
 * it is 0.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using System.ComponentModel;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema", true)]
    public class ApiGroup
    {
        public string Title { get; set; }
        public string Identifier { get; set; }
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Order { get; set; }
        public ComponentType ComponentType { get; set; } = ComponentType.Tab;
        public List<ApiField> Fields { get; set; } = new List<ApiField>();
    }
}
