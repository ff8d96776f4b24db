using GARMEREL.Lib.Data.ORM.Dapper.Mapper;

namespace GARMEREL.Lib.DataProtection.Server
{
   /// <summary>
   /// Mapeamento do log de leitura de dados protegidos (GDataProtectionReadLog) na tabela GDATAPROTECTIONREADLOG,
   /// que SOLRITRADataProtectionModule.WriteViewLog pede à configuração do ORM para incluir o registro.
   /// </summary>
   public class GDataProtectionReadLogClassMapper : ClassMapper<GDataProtectionReadLog>
   {
      public GDataProtectionReadLogClassMapper()
      {
         Table("GDATAPROTECTIONREADLOG");

         Map(x => x.Username);
         Map(x => x.Hostname);
         Map(x => x.MachineIp);
         Map(x => x.Routine);
         Map(x => x.AccessDate);
      }
   }
}
