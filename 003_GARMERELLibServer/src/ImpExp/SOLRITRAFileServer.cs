using System;

namespace GARMEREL.Lib.Server.ImpExp
{
    /// <summary>
    /// Servidor de arquivos usado pela exportação de objetos: grava o conteúdo exportado no servidor de anexos
    /// (<see cref="SOLRITRAFileServerModule"/>), identificado pelo Guid que a importação lê depois.
    /// </summary>
    public class SOLRITRAFileServer : SOLRITRAServer
    {
        /// <summary>
        /// Acrescenta os <paramref name="count"/> primeiros bytes de <paramref name="data"/> ao arquivo <paramref name="fileID"/>.
        /// </summary>
        public void Upload(Guid fileID, byte[] data, int count)
        {
            InitServer();
            using (SOLRITRAFileServerModule fileModule = CreateModule<SOLRITRAFileServerModule>())
            {
                fileModule.Write(fileID, data, count);
            }
        }
    }
}
