using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace GARMEREL.Lib.Api
{
    /// <summary>
    /// Restrições dos arquivos aceitos por um campo de upload (<see cref="UploadAttribute"/>).
    /// Valores zerados ou nulos significam "sem restrição" e não são serializados.
    /// </summary>
    public class UploadFileRestrictions
    {
        #region Construtor

        public UploadFileRestrictions(List<string> allowedExtensions, int maxFiles, long maxFileSize, long minFileSize)
        {
            AllowedExtensions = allowedExtensions;
            MaxFiles = maxFiles;
            MaxFileSize = maxFileSize;
            MinFileSize = minFileSize;
        }

        #endregion

        #region Propriedades

        /// <summary>Extensões de arquivo permitidas.</summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<string> AllowedExtensions { get; set; }

        /// <summary>Quantidade máxima de arquivos.</summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int MaxFiles { get; set; }

        /// <summary>Tamanho máximo de cada arquivo, em bytes.</summary>
        [DefaultValue(0L), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long MaxFileSize { get; set; }

        /// <summary>Tamanho mínimo de cada arquivo, em bytes.</summary>
        [DefaultValue(0L), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long MinFileSize { get; set; }

        #endregion
    }
}
