using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace GARMEREL.Lib.Update
{
    /// <summary>
    /// Um arquivo da lista de atualização: caminho relativo à pasta da aplicação, tamanho e hash do conteúdo.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRAUpdateFile
    {
        #region Propriedades

        /// <summary>
        /// Caminho do arquivo relativo à pasta da aplicação (é o nome pedido no download).
        /// </summary>
        [DataMember]
        public string FilePath { get; set; }

        /// <summary>
        /// Tamanho do arquivo em bytes.
        /// </summary>
        [DataMember]
        public long Size { get; set; }

        /// <summary>
        /// Hash MD5 do conteúdo, em hexadecimal.
        /// </summary>
        [DataMember]
        public string Hash { get; set; }

        #endregion

        #region Métodos

        /// <summary>
        /// Monta a entrada de um arquivo existente em disco.
        /// </summary>
        /// <param name="basePath">Pasta da aplicação.</param>
        /// <param name="filePath">Caminho relativo à pasta da aplicação.</param>
        public static SOLRITRAUpdateFile FromDisk(string basePath, string filePath)
        {
            string fullPath = Path.Combine(basePath, filePath);
            var info = new FileInfo(fullPath);
            using (var md5 = MD5.Create())
            using (var stream = info.OpenRead())
            {
                return new SOLRITRAUpdateFile
                {
                    FilePath = filePath,
                    Size = info.Length,
                    Hash = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty)
                };
            }
        }

        #endregion
    }
}
