using System;
using GARMEREL.Lib;

namespace GARMEREL.Lib.GBkServer
{
	/// <summary>
	/// Interface genérica associada a qualquer registro da tabelas GBKSERVER.
	/// Esta implementação tem como principal objetivo disponibilizar métodos para acesso as suas propriedades, a partir de classes que não utilizaram a DLL solritraLibSecurityServer.
	/// Como exemplo, pode-se citar a classe solritraLibSecurity.dll que necessita de acesso as propriedades desta classe, mas não através de prendência desta DLL.
	/// </summary>	
    public interface IGBKSERVER_GET
    {
        string Codsistema { get; }
        string Descricao { get; }
        string Idioma { get; }
        string Idserver { get; }
        string Nomeassembly { get; }
        string Nomeclasse { get; }
        int? Notificarregistro { get; }
        int? Nummaxregs { get; }
        string Reccreatedby { get; }
        DateTime? Reccreatedon { get; }
        string Recmodifiedby { get; }
        DateTime? Recmodifiedon { get; }
        int? Registroautomatico { get; }
        int? Tamanhopagina { get; }
        string Tipo { get; }
        string Usapaginacao { get; }
    }
}
