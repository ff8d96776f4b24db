// Stand-in do servidor Fluig (plataforma de ECM/BPM do fabricante, que não pode ser obtida aqui): responde, em
// 127.0.0.1 (System.Net.HttpListener), aos serviços SOAP do webdesk que os clientes do GARMEREL chamam no caminho
// do mapeamento de usuário → colaborador: ECMColleagueService.getColleagueByLogin (validação do administrador,
// SOLRITRAFluigMod.GetParamsFluig), ColleagueService.getColleague / getColleaguesMail
// (SOLRITRAFluigIntegrationServer.GetColleagueID) e WorkflowEngineService.getAllActiveStates
// (SOLRITRAFluigMod.GetActiveStatesColleagueID), WorkflowEngineService.getAvailableStatesDetail / startProcess
// (SOLRITRAFluigServer.GetWorkflowStates / CreateInstance). Colaboradores, estados dos processos e tarefas das
// solicitações ficam em listas em memória (Colaboradores, Estados, Tarefas); usuário/senha errados voltam como SOAP
// Fault, como no Fluig. Usado pelos testes e, sozinho, pela entrada de console FluigConsole.cs (README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Fluig.Webdesk
{
    /// <summary>Colaborador (colleague) de uma empresa do Fluig.</summary>
    public class Colaborador
    {
        /// <summary>
        /// A background thread takes each request in turn. It reads the first child of the SOAP
        /// Body as the operation and the last URL path segment as the service. It checks username
        /// and password against Colaboradores before dispatching, so this check also covers the ECM
        /// operations. The result is wrapped in an element named after the operation plus
        /// "Response". Any exception becomes a Fault with status 500, including a failed login and
        /// an operation that ExecutarECM does not support.
        /// </summary>
        public int CompanyId;
        public string ColleagueId;
        public string Nome;
        public string Login;
        public string Email;
        public string Senha;
    }

    /// <summary>Tarefa de uma solicitação (instância de processo) do Fluig: a atividade (estado) e o responsável.</summary>
    public class Tarefa
    {
        public int CompanyId;
        public int ProcessInstanceId;
        public int State;
        public string ColleagueId;
        public bool Ativa = true;
    }

    /// <summary>Estado (atividade) de um processo do Fluig.</summary>
    public class Estado
    {
        public int CompanyId;
        public string ProcessId;
        public int Sequence;
        public string Nome;
    }

    /// <summary>Servidor Fluig em 127.0.0.1 com os serviços ColleagueService, ECMColleagueService e WorkflowEngineService do webdesk.</summary>
    public partial class FluigServidor : IDisposable
    {
        private const string NsSoap = "http://schemas.xmlsoap.org/soap/envelope/";

        private readonly HttpListener _listener = new HttpListener();
        private readonly Thread _thread;

        public readonly List<Colaborador> Colaboradores = new List<Colaborador>();
        public readonly List<Tarefa> Tarefas = new List<Tarefa>();
        public readonly List<Estado> Estados = new List<Estado>();
        private int _ultimaSolicitacao = 1000;

        /// <summary>Endereço do servidor (o que se grava em GPARAMS.FLUIGSERVERURL).</summary>
        public string Endereco { get; private set; }

        /// <param name="porta">Porta em 127.0.0.1; 0 escolhe uma livre.</param>
        public FluigServidor(int porta = 0)
        {
            if (porta == 0)
            {
                TcpListener livre = new TcpListener(IPAddress.Loopback, 0);
                livre.Start();
                porta = ((IPEndPoint)livre.LocalEndpoint).Port;
                livre.Stop();
            }

            Endereco = "http://127.0.0.1:" + porta + "/";
            _listener.Prefixes.Add(Endereco + "webdesk/");
            _listener.Start();
            _thread = new Thread(Atender) { IsBackground = true, Name = "Fluig stand-in" };
            _thread.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Atender()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); }
                catch (Exception) { return; }

                string resposta;
                try
                {
                    XDocument req;
                    using (var leitor = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                        req = XDocument.Parse(leitor.ReadToEnd());
                    XElement op = req.Root.Element(XName.Get("Body", NsSoap)).Elements().First();
                    string servico = ctx.Request.Url.AbsolutePath.TrimEnd('/').Split('/').Last();
                    resposta = Envelope(new XElement(XName.Get(op.Name.LocalName + "Response", op.Name.NamespaceName),
                        Executar(servico, op.Name.LocalName, op)));
                    ctx.Response.StatusCode = 200;
                }
                catch (Exception ex)
                {
                    resposta = Envelope(new XElement(XName.Get("Fault", NsSoap),
                        new XElement("faultcode", "soap:Server"), new XElement("faultstring", ex.Message)));
                    ctx.Response.StatusCode = 500;
                }

                byte[] corpo = Encoding.UTF8.GetBytes(resposta);
                ctx.Response.ContentType = "text/xml; charset=utf-8";
                ctx.Response.ContentLength64 = corpo.Length;
                ctx.Response.OutputStream.Write(corpo, 0, corpo.Length);
                ctx.Response.Close();
            }
        }

        private XElement Executar(string servico, string operacao, XElement op)
        {
            Func<string, string> arg = nome => (string)op.Element(nome);
            Colaborador adm = Autenticar(arg("username"), arg("password"));

            switch (servico + "." + operacao)
            {
                case "ECMColleagueService.getColleagueByLogin":
                    return new XElement("result", Item(adm));
                case "ColleagueService.getColleague":
                    return new XElement("result", DaEmpresa(arg("companyId")).Where(c => c.ColleagueId == arg("colleagueId")).Select(Item));
                case "ColleagueService.getColleaguesMail":
                    return new XElement("result", DaEmpresa(arg("companyId")).Where(c => string.Equals(c.Email, arg("mail"), StringComparison.OrdinalIgnoreCase)).Select(Item));
                case "WorkflowEngineService.getAllActiveStates":
                    lock (Tarefas)
                        return new XElement("States", Tarefas.Where(t => t.Ativa && t.CompanyId.ToString() == arg("companyId") &&
                                t.ProcessInstanceId.ToString() == arg("processInstanceId") && t.ColleagueId == arg("userId"))
                            .Select(t => new XElement("item", t.State)));
                case "WorkflowEngineService.getAvailableStatesDetail":
                    lock (Estados)
                        return new XElement("result", Estados.Where(e => e.CompanyId.ToString() == arg("companyId") && e.ProcessId == arg("processId"))
                            .Select(e => new XElement("item", new XElement("processId", e.ProcessId), new XElement("sequence", e.Sequence), new XElement("stateName", e.Nome))));
                case "WorkflowEngineService.startProcess":
                    return new XElement("result", Par("iProcess", IniciarSolicitacao(Inteiro(arg("companyId")), arg("processId"), Inteiro(arg("choosedState")),
                        op.Element("colleagueIds")?.Elements("item").Select(i => i.Value).FirstOrDefault() ?? arg("userId")).ToString()));
                default:
                    return ExecutarECM(servico, operacao, op);   // FolderService e DocumentService: FluigECM.cs
            }
        }

        /// <summary>Nova solicitação do processo: tarefa no estado escolhido (ou no primeiro do processo) para o colaborador.</summary>
        private int IniciarSolicitacao(int companyId, string processId, int estado, string colleagueId)
        {
            lock (Tarefas)
            {
                List<Estado> estados = Estados.Where(e => e.CompanyId == companyId && e.ProcessId == processId).ToList();
                if (estados.Count == 0)
                    throw new InvalidOperationException("Processo não encontrado: " + processId);
                Tarefas.Add(new Tarefa { CompanyId = companyId, ProcessInstanceId = ++_ultimaSolicitacao, ColleagueId = colleagueId,
                    State = estado > 0 ? estado : estados.Min(e => e.Sequence) });
                return _ultimaSolicitacao;
            }
        }

        private static int Inteiro(string valor)
        {
            return string.IsNullOrEmpty(valor) ? 0 : int.Parse(valor);
        }

        private static XElement Par(string chave, string valor)
        {
            return new XElement("item", new XElement("item", chave), new XElement("item", valor));
        }

        private Colaborador Autenticar(string login, string senha)
        {
            lock (Colaboradores)
            {
                Colaborador c = Colaboradores.FirstOrDefault(x => x.Login == login && x.Senha == senha);
                if (c == null)
                    throw new UnauthorizedAccessException("Usuário ou senha inválidos: " + login);
                return c;
            }
        }

        private List<Colaborador> DaEmpresa(string companyId)
        {
            lock (Colaboradores)
                return Colaboradores.Where(c => c.CompanyId.ToString() == companyId).ToList();
        }

        private static XElement Item(Colaborador c)
        {
            return new XElement("item",
                new XElement("colleagueId", c.ColleagueId),
                new XElement("colleagueName", c.Nome),
                new XElement("login", c.Login),
                new XElement("mail", c.Email));
        }

        private static string Envelope(XElement conteudo)
        {
            return new XDocument(new XElement(XName.Get("Envelope", NsSoap), new XAttribute(XNamespace.Xmlns + "soap", NsSoap),
                new XElement(XName.Get("Body", NsSoap), conteudo))).ToString(SaveOptions.DisableFormatting);
        }
    }
}
