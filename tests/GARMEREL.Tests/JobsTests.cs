/*
 * Unit tests for the job layer: next-run arithmetic of RecurrencePattern, how SOLRITRAJobInfo
 * reads a status row, the start/stop cycle of SOLRITRATask, and SOLRITRAParamsProc.Initialize.
 * Each test builds its objects from scratch and shares no state with the others.
 */
using System;
using System.Data;
using System.Threading;
using GARMEREL.Lib;
using GARMEREL.Lib.Jobs;
using GARMEREL.Lib.Schedule;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Jobs e processos: periodicidade dos jobs, leitura da situação de um job, tarefa periódica e parâmetros.
    /// </summary>
    public class JobsTests
    {
        #region RecurrencePattern
        [Fact]
        public void Diaria_AntesDoHorario_RodaNoMesmoDia()
        {
            // Daily pattern at 08:30 with a 24-hour step. From 07:00 the run at 08:30 has not
            // happened yet, so the result is the same day.
            var rp = new RecurrencePattern(8, 30, 24, 0);
            Assert.Equal(new DateTime(2026, 1, 10, 8, 30, 0), rp.GetNextRun(new DateTime(2026, 1, 10, 7, 0, 0)));
        }

        [Fact]
        public void Diaria_DepoisDoHorario_RodaNoDiaSeguinte()
        {
            var rp = new RecurrencePattern(8, 30, 24, 0);
            // From 09:00 the day's 08:30 has already passed, so the result moves one day ahead.
            Assert.Equal(new DateTime(2026, 1, 11, 8, 30, 0), rp.GetNextRun(new DateTime(2026, 1, 10, 9, 0, 0)));
        }

        [Fact]
        public void Intervalo_ProximaExecucaoEhEstritamentePosterior()
        {
            // Every 6 hours anchored at 00:00, which gives 00:00, 06:00, 12:00 and 18:00.
            var rp = new RecurrencePattern(0, 0, 6, 0);
            // The reference time falls exactly on the 12:00 step, and the result is still 18:00: a
            // step equal to the reference time does not count.
            Assert.Equal(new DateTime(2026, 1, 10, 18, 0, 0), rp.GetNextRun(new DateTime(2026, 1, 10, 12, 0, 0)));
            // From 13:00 the next step is also 18:00, so any time in the 12:00–18:00 window gives
            // the same answer.
            Assert.Equal(new DateTime(2026, 1, 10, 18, 0, 0), rp.GetNextRun(new DateTime(2026, 1, 10, 13, 0, 0)));
        }

        [Fact]
        public void Intervalo_HorarioBaseFuturo_VoltaAoPrimeiroPassoDoDia()
        {
            // a cada 90 minutos a partir das 23:00: depois das 00:10 do mesmo dia vem 00:30 (23:00 - 15 passos)
            var rp = new RecurrencePattern(23, 0, 1, 30);
            // The anchor at 23:00 is later than the reference time, yet the result is an
            // early-morning step, not 23:00.
            Assert.Equal(new DateTime(2026, 1, 10, 0, 30, 0), rp.GetNextRun(new DateTime(2026, 1, 10, 0, 10, 0)));
        }

        [Fact]
        public void Semanal_PulaParaOProximoDiaMarcado()
        {
            // Weekday flags are combined with bitwise OR, so one pattern can hold several days.
            var rp = new RecurrencePattern(10, 0, Weekdays.Monday | Weekdays.Friday);
            // 2026-01-07 é quarta-feira
            Assert.Equal(new DateTime(2026, 1, 9, 10, 0, 0), rp.GetNextRun(new DateTime(2026, 1, 7, 12, 0, 0)));
            // na própria sexta às 10:00 a próxima é a segunda
            Assert.Equal(new DateTime(2026, 1, 12, 10, 0, 0), rp.GetNextRun(new DateTime(2026, 1, 9, 10, 0, 0)));
        }

        [Fact]
        public void Mensal_Dia31_UsaOUltimoDiaDoMes()
        {
            // Day 31 does not exist in February, so the run falls on the last day of that month
            // (the 28th) and does not skip to March.
            var rp = new RecurrencePattern(6, 0, 31);
            Assert.Equal(new DateTime(2026, 2, 28, 6, 0, 0), rp.GetNextRun(new DateTime(2026, 2, 1, 0, 0, 0)));
        }

        [Fact]
        public void Mensal_DiaJaPassado_VaiParaOMesSeguinte()
        {
            var rp = new RecurrencePattern(6, 0, 15);
            // On the 20th the 15th has passed, so the run goes to the 15th of the next month at
            // 06:00.
            Assert.Equal(new DateTime(2026, 2, 15, 6, 0, 0), rp.GetNextRun(new DateTime(2026, 1, 20, 0, 0, 0)));
        }

        [Fact]
        public void Recorrencia_Invalida_EhRecusada()
        {
            // Each of three invalid setups is rejected in the constructor: a zero-length interval,
            // an empty weekday set, and a month day above 31.
            Assert.Throws<ArgumentException>(() => new RecurrencePattern(0, 0, 0, 0));
            Assert.Throws<ArgumentException>(() => new RecurrencePattern(0, 0, Weekdays.None));
            Assert.Throws<ArgumentException>(() => new RecurrencePattern(0, 0, 32));
        }
        #endregion

        #region SOLRITRAJobInfo
        [Fact]
        public void JobInfo_LeSituacaoEMensagemDaExecucao()
        {
            // FromTable reads the situation from a table shaped like the job query result, with a
            // STATUS column and a MENSAGEMSTATUS column.
            var table = new DataTable();
            table.Columns.Add("STATUS", typeof(int));
            table.Columns.Add("MENSAGEMSTATUS", typeof(string));
            // The test expects status code 5 to map to SOLRITRAJobStatus.Error.
            table.Rows.Add(5, "Falha ao gravar");

            var info = SOLRITRAJobInfo.FromTable(new SOLRITRAJobID(7, 1), table);

            Assert.Equal(SOLRITRAJobStatus.Error, info.Status);
            Assert.Equal("Falha ao gravar", info.StatusMessage);
            // The job ID passed in is kept on the result, not read from the table.
            Assert.Equal(7, info.JobID.ID);
        }

        [Fact]
        public void JobInfo_SemLinha_FicaAguardandoExecucao()
        {
            // An empty table with no columns and no rows is not an error: the job is reported as
            // NotRun.
            var info = SOLRITRAJobInfo.FromTable(new SOLRITRAJobID(7, 1), new DataTable());
            Assert.Equal(SOLRITRAJobStatus.NotRun, info.Status);
        }
        #endregion

        #region SOLRITRATask
        [Fact]
        public void Task_HabilitadaDisparaEParadaNaoDispara()
        {
            using (var task = new SOLRITRATask())
            using (var fired = new ManualResetEventSlim())
            {
                // Interval is set before Start so that the first tick comes soon.
                task.Interval = 20;
                task.Exec += () => fired.Set();
                task.Start();
                Assert.True(task.Enabled);
                // Waits up to 10 seconds for the first Exec, so a slow machine does not make the
                // test fail.
                Assert.True(fired.Wait(10000));

                task.Stop();
                Assert.False(task.Enabled);
                // Reset clears any signal raised before Stop. If the event then stays unset for
                // 150 ms, no tick fired after Stop.
                fired.Reset();
                Assert.False(fired.Wait(150));
            }
        }
        #endregion

        #region SOLRITRAParamsProc
        [Fact]
        public void ParamsProc_InitializeGuardaContextoEUsuario()
        {
            var context = new SOLRITRAContext();
            context.CodUsuario = "mestre";
            var p = new SOLRITRAParamsProc();

            // Initialize keeps the same context instance, not a copy, and takes UserName from
            // CodUsuario.
            p.Initialize(context);

            Assert.Same(context, p.Context);
            Assert.Equal("mestre", p.UserName);
        }
        #endregion
    }
}
