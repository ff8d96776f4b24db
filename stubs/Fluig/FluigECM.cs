// Stand-in do ECM do servidor Fluig (parte do FluigServidor de FluigWebdesk.cs): os serviços SOAP do webdesk que o
// RMSECMServices chama: FolderService.getSubFolders (GetUrls: a árvore de pastas, lida pasta a pasta a partir da raiz 0)
// e DocumentService.createSimpleDocument (SendSimpleDocument: documento com os anexos numa pasta). As pastas de cada
// empresa ficam em memória (Pastas); os documentos criados, em Documentos e, para o usuário vê-los, os anexos em
// <pasta temporária>/FluigECM/<empresa>/<id da pasta>/. Pasta que não existe na empresa é recusada.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Fluig.Webdesk
{
    /// <summary>Pasta do ECM de uma empresa (ParentId 0: pasta da raiz).</summary>
    public class Pasta
    {
        public int CompanyId;
        public int DocumentId;
        public int ParentId;
        public string Descricao;
    }

    /// <summary>Documento criado numa pasta do ECM, com os nomes dos arquivos anexos.</summary>
    public class Documento
    {
        public int CompanyId;
        public int DocumentId;
        public int ParentId;
        public string Descricao;
        public string Publicador;
        public List<string> Arquivos = new List<string>();
    }

    public partial class FluigServidor
    {
        public readonly List<Pasta> Pastas = new List<Pasta>();
        public readonly List<Documento> Documentos = new List<Documento>();

        /// <summary>Onde ficam os arquivos dos documentos criados: &lt;esta pasta&gt;/&lt;empresa&gt;/&lt;id da pasta&gt;/&lt;arquivo&gt;.</summary>
        public static string PastaDosDocumentos
        {
            get { return Path.Combine(Path.GetTempPath(), "FluigECM"); }
        }

        private XElement ExecutarECM(string servico, string operacao, XElement op)
        {
            Func<string, string> arg = nome => (string)op.Element(nome);
            int companyId = Inteiro(arg("companyId"));

            switch (servico + "." + operacao)
            {
                case "FolderService.getSubFolders":
                    lock (Pastas)
                    {
                        int pai = Inteiro(arg("documentId"));
                        if (pai != 0 && BuscarPasta(companyId, pai) == null)
                            throw new InvalidOperationException("Pasta não encontrada: " + pai);
                        return new XElement("folders", Pastas.Where(p => p.CompanyId == companyId && p.ParentId == pai)
                            .Select(p => new XElement("item", new XElement("documentId", p.DocumentId),
                                new XElement("parentDocumentId", p.ParentId), new XElement("documentDescription", p.Descricao))));
                    }
                case "DocumentService.createSimpleDocument":
                    return new XElement("result", CriarDocumento(companyId, Inteiro(arg("parentDocumentId")), arg("publisherId"),
                        arg("documentDescription"), op.Element("Attachments")?.Elements("item").ToList() ?? new List<XElement>()));
                default:
                    throw new InvalidOperationException("Operação não suportada: " + servico + "." + operacao);
            }
        }

        /// <summary>Cria o documento na pasta e grava os anexos; a mensagem é "ok" ou o motivo da recusa.</summary>
        private XElement CriarDocumento(int companyId, int pasta, string publicador, string descricao, List<XElement> anexos)
        {
            lock (Pastas)
            {
                if (BuscarPasta(companyId, pasta) == null)
                    return Mensagem(0, "Pasta " + pasta + " não encontrada na empresa " + companyId + ".");

                var documento = new Documento { CompanyId = companyId, ParentId = pasta, Descricao = descricao, Publicador = publicador,
                    DocumentId = Pastas.Select(p => p.DocumentId).Concat(Documentos.Select(d => d.DocumentId)).DefaultIfEmpty(0).Max() + 1 };
                string destino = Path.Combine(PastaDosDocumentos, companyId.ToString(), pasta.ToString());
                Directory.CreateDirectory(destino);
                foreach (XElement anexo in anexos)
                {
                    // o nome do arquivo sem pastas (o cliente pode mandar o caminho local)
                    string nome = ((string)anexo.Element("fileName")).Split('/', '\\').Last();
                    File.WriteAllBytes(Path.Combine(destino, nome), Convert.FromBase64String((string)anexo.Element("filecontent") ?? ""));
                    documento.Arquivos.Add(nome);
                }
                Documentos.Add(documento);
                return Mensagem(documento.DocumentId, "ok");
            }
        }

        private Pasta BuscarPasta(int companyId, int documentId)
        {
            return Pastas.FirstOrDefault(p => p.CompanyId == companyId && p.DocumentId == documentId);
        }

        private static XElement Mensagem(int documentId, string mensagem)
        {
            return new XElement("item", new XElement("documentId", documentId), new XElement("webServiceMessage", mensagem));
        }
    }
}
