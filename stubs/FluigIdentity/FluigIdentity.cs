// Stand-in do Fluig Identity (serviço de identidade em nuvem do fabricante, que não pode ser obtido aqui): responde, em
// 127.0.0.1 (System.Net.HttpListener), ao POST rest/v1/login que o SOLRITRAFluigIdentityServer envia com o JSON
// {companyId, username, password}: 200 quando a empresa tem o usuário com essa senha, 401 quando não.
// Os usuários ficam numa lista em memória (Usuarios). Usado pelos testes e pela entrada de console stubs/Fluig/FluigConsole.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Fluig.Identity
{
    /// <summary>Usuário de uma empresa do Fluig Identity.</summary>
    public class UsuarioIdentity
    {
        public string CompanyId;
        public string Login;
        public string Senha;
    }

    /// <summary>Fluig Identity em 127.0.0.1: valida usuário e senha de uma empresa.</summary>
    public class FluigIdentityServidor : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public readonly List<UsuarioIdentity> Usuarios = new List<UsuarioIdentity>();

        /// <summary>Endereço do serviço (o baseAddress do JSON de GPARAMS.FLUIGCONFIGURATION).</summary>
        public string Endereco { get; private set; }

        /// <param name="porta">Porta em 127.0.0.1; 0 escolhe uma livre.</param>
        public FluigIdentityServidor(int porta = 0)
        {
            if (porta == 0)
            {
                TcpListener livre = new TcpListener(IPAddress.Loopback, 0);
                livre.Start();
                porta = ((IPEndPoint)livre.LocalEndpoint).Port;
                livre.Stop();
            }
            Endereco = "http://127.0.0.1:" + porta + "/";
            _listener.Prefixes.Add(Endereco + "rest/");
            _listener.Start();
            new Thread(Atender) { IsBackground = true, Name = "Fluig Identity stand-in" }.Start();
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

                try
                {
                    string json;
                    using (var leitor = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                        json = leitor.ReadToEnd();
                    Func<string, string> campo = nome => Regex.Unescape(Regex.Match(json, "\"" + nome + "\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\"").Groups[1].Value);
                    bool aceito;
                    lock (Usuarios)
                        aceito = ctx.Request.Url.AbsolutePath.TrimEnd('/') == "/rest/v1/login" && Usuarios.Any(u => u.CompanyId == campo("companyId") &&
                            string.Equals(u.Login, campo("username"), StringComparison.OrdinalIgnoreCase) && u.Senha == campo("password"));
                    ctx.Response.StatusCode = aceito ? 200 : 401;
                }
                catch (Exception)
                {
                    ctx.Response.StatusCode = 400;
                }
                ctx.Response.Close();
            }
        }
    }
}
