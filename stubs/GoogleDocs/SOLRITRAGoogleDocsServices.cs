// Stand-in do cliente de upload para o Google Docs (API do Google Data / Drive), serviço de terceiro que não
// pode ser alcançado aqui. Guarda o documento numa pasta local por usuário (pasta temporária/GoogleDocs/<usuário>),
// com a mesma regra de substituição do envio original: documento já existente só é trocado com "replace".
using System;
using System.IO;

namespace GARMEREL.Lib.Server
{
    public class SOLRITRAGoogleDocsServices
    {
        private readonly SOLRITRAContext _context;

        public SOLRITRAGoogleDocsServices(SOLRITRAContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Pasta local onde os documentos de cada usuário são guardados.
        /// </summary>
        public static string StorePath
        {
            get { return Path.Combine(Path.GetTempPath(), "GoogleDocs"); }
        }

        /// <summary>
        /// Envia o arquivo local como documento do usuário.
        /// </summary>
        public void UploadFile(string user, string password, string localPath, string documentName, bool replace)
        {
            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
                throw new SOLRITRAApplicationException("Usuário e senha do Google Docs não informados.");

            string folder = Path.Combine(StorePath, user);
            Directory.CreateDirectory(folder);
            string name = string.IsNullOrEmpty(documentName) ? Path.GetFileName(localPath) : documentName + Path.GetExtension(localPath);
            string target = Path.Combine(folder, name.Replace('/', '_').Replace('\\', '_'));
            if (File.Exists(target) && !replace)
                throw new SOLRITRAApplicationException(string.Format("O documento {0} já existe no Google Docs.", name));

            File.Copy(localPath, target, true);
        }
    }
}
