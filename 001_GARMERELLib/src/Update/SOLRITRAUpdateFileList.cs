using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Update
{
    /// <summary>
    /// Lista dos arquivos de uma camada de atualização.
    /// </summary>
    [Serializable]
    [CollectionDataContract(Namespace = "http://www.valrelin.com/", ItemName = "File")]
    public class SOLRITRAUpdateFileList : List<SOLRITRAUpdateFile>
    {
        #region Métodos

        /// <summary>
        /// Procura o arquivo pelo caminho relativo (sem diferenciar maiúsculas de minúsculas).
        /// </summary>
        public SOLRITRAUpdateFile Find(string filePath)
        {
            return this.FirstOrDefault(f => string.Equals(f.FilePath, filePath, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Inclui o arquivo ou troca a entrada que já existe com o mesmo caminho.
        /// </summary>
        public void AddOrReplace(SOLRITRAUpdateFile file)
        {
            int index = FindIndex(f => string.Equals(f.FilePath, file.FilePath, StringComparison.OrdinalIgnoreCase));
            if (index >= 0)
                this[index] = file;
            else
                Add(file);
        }

        #endregion
    }
}
