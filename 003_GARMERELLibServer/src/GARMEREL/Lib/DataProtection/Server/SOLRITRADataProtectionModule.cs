/*
 * Records a data protection read-access log entry, but only while audit logging is on. It copies
 * the user, host, IP and routine from the DTO, stamps the server time, and inserts the row through
 * the ORM mapping.
 */
using GARMEREL.Lib.Data.ORM;
using GARMEREL.Lib.Data.ORM.SQL;
using GARMEREL.Lib.Server;
using System;

namespace GARMEREL.Lib.DataProtection.Server
{
   /// <summary>
   /// Classe para consultas em Tabelas de Log sobre o uso do Modulo de LGPD.
   /// </summary>  
   [SOLRITRAServerInfo(typeof(GARMEREL.Lib.Properties.Resources), "DataProtectionModule", "G")]
   public class SOLRITRADataProtectionModule : SOLRITRAModule, IRMSDataProtectionModule
   {
      public void WriteViewLog(DataProtectionReadLogDTO dto)
      {
         if (DBS.LogAuditoriaAtivo())
         {
            var dataProtectionReadLog = new GDataProtectionReadLog();
            dataProtectionReadLog.Username = dto.Username;
            dataProtectionReadLog.Hostname = dto.Hostname;
            dataProtectionReadLog.MachineIp = dto.MachineIp;
            dataProtectionReadLog.Routine = dto.Routine;
            // The access time comes from the database server clock rather than from the caller, so
            // all entries share one time source.
            dataProtectionReadLog.AccessDate = DBS.ServerNow();


            try
            {
               var mapper = ((IDapperSelectBuilder)DBS.SqlBuilder).Configuration.GetMap<GDataProtectionReadLog>();
               DBS.Insert(dataProtectionReadLog, mapper);
            }
            catch (Exception e)
            {
               // Insert failures are traced and swallowed, so a failed log write never breaks the
               // read that triggered it.
               System.Diagnostics.Trace.WriteLine($"Erro ao escrever o Log de Leitura da Proteção de Dados. Exception: {e.Message}");
            }
         }
      }
   }
}
