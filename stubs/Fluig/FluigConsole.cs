// Entrada de console dos stand-ins do Fluig (FluigWebdesk.cs e FluigECM.cs) e do Fluig Identity (stubs/FluigIdentity/FluigIdentity.cs),
// para usar com o Host: sobe o Fluig em 127.0.0.1:8060 e o Fluig Identity em 127.0.0.1:8061 (os endereços de db/90_gparams.sql),
// com o administrador da integração (fluigadm), o processo "Compra", as pastas do ECM e o usuário mestre no Fluig Identity. Comando no README.
using System;
using Fluig.Identity;
using Fluig.Webdesk;

namespace Fluig
{
    public static class FluigConsole
    {
        public static void Main(string[] args)
        {
            using (var fluig = new FluigServidor(8060))
            using (var identity = new FluigIdentityServidor(8061))
            {
                fluig.Colaboradores.Add(new Colaborador { CompanyId = 1, ColleagueId = "adm", Login = "fluigadm", Senha = "S3nh@Fluig", Email = "fluigadm" });
                fluig.Colaboradores.Add(new Colaborador { CompanyId = 1, ColleagueId = "mestre", Login = "mestre", Nome = "Mestre", Email = "mestre@empresa.com.br", Senha = "S3nh@Mestre" });
                fluig.Estados.Add(new Estado { CompanyId = 1, ProcessId = "Compra", Sequence = 1, Nome = "Solicitar" });
                fluig.Estados.Add(new Estado { CompanyId = 1, ProcessId = "Compra", Sequence = 2, Nome = "Aprovar" });
                // Pastas do ECM da empresa 1 (FluigECM.cs): Documentos, com Compras e Financeiro dentro
                fluig.Pastas.Add(new Pasta { CompanyId = 1, DocumentId = 10, ParentId = 0, Descricao = "Documentos" });
                fluig.Pastas.Add(new Pasta { CompanyId = 1, DocumentId = 11, ParentId = 10, Descricao = "Compras" });
                fluig.Pastas.Add(new Pasta { CompanyId = 1, DocumentId = 12, ParentId = 10, Descricao = "Financeiro" });
                identity.Usuarios.Add(new UsuarioIdentity { CompanyId = "1", Login = "mestre", Senha = "S3nh@Identity" });
                Console.WriteLine("Fluig em {0} e Fluig Identity em {1}; Enter para parar.", fluig.Endereco, identity.Endereco);
                if (Console.ReadLine() == null)     // entrada fechada (sem console): roda até Ctrl+C
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
