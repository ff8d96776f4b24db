/*
 * Turns a typed job request into a job on the job server. SubmitJob creates the process server
 * named by ServerName and reads its parameter object, then lets a subclass initialize it. It
 * stamps the object with this instance's four names and the subclass's own values, and submits it
 * with a start time and an optional recurrence worked out from the schedule. The job id that comes
 * back is written into the parameter object and wrapped in the returned job info. Subclasses must
 * implement DoLoadParamsProc and may override DoReadParamsProc and DoInitializeParams.
 */
using Newtonsoft.Json;
using GARMEREL.Lib.Properties;
using GARMEREL.Lib.Jobs;
using System;
using System.Collections.Generic;

namespace GARMEREL.Lib.FrameHTML
{
    public abstract class SOLRITRAJobSchedulerBase<T>
        where T : SOLRITRAJobParameter
    {
        /// <summary>
        /// The four names are fixed for each instance. ServerName picks the process server, and all
        /// four names are copied into every parameter object this instance submits.
        /// </summary>
        public SOLRITRAJobSchedulerBase(
            string actionName,
            string actionModule,
            string processName,
            string serverName)
        {
            this.ActionName = actionName;
            this.ActionModule = actionModule;
            this.ProcessName = processName;
            this.ServerName = serverName;
        }

        public string ActionName { get; private set; }
        public string ActionModule { get; private set; }
        public string ProcessName { get; private set; }
        public string ServerName { get; private set; }

        /// <summary>
        /// Submete o processo para execução.
        /// </summary>
        /// <param name="jobInfo">Informações de agendamento do job.</param>
        /// <param name="context">Contexto de execução.</param>
        /// <returns>Informações do job.</returns>
        public SOLRITRAJobInfo SubmitJob(SOLRITRAJobExecutionInfo<T> jobInfo, SOLRITRAContext context)
        {
            IRMSProcess processServer = this.GetProcessServer();

            SOLRITRAParamsProc paramsProc = this.DoReadParamsProc(processServer);
            // Initialization runs before LoadParamsProc, so any action, module, process or server
            // name it sets is overwritten by this instance's values.
            this.DoInitializeParams(paramsProc, context);
            
            this.LoadParamsProc(jobInfo, paramsProc);

            // The schedule is checked inside this call. A bad date, time or repeat setting throws
            // here, after the parameters are loaded and before anything reaches the job server.
            SOLRITRAJobID jobId = this.InternalSubmitJob(jobInfo, paramsProc, context);

            // The id exists only once the job server accepts the job, so it is written back after
            // submission.
            this.UpdateParamsProc(paramsProc, jobId);

            return this.GetJobData(jobId);
        }

        /// <summary>
        /// Le os parâmetros do processo. As alterações podem ser efetuadas em <see cref="DoInitializeParams(SOLRITRAParamsProc, SOLRITRAContext)"/>
        /// </summary>
        protected virtual SOLRITRAParamsProc DoReadParamsProc(IRMSProcess processServer)
        {
            return processServer.ReadParams(null);
        }

        /// <summary>
        /// Inicializa os parâmetros que serão utilizados para a execução do processo.
        /// </summary>
        protected virtual void DoInitializeParams(SOLRITRAParamsProc paramsProc, SOLRITRAContext context)
        {
            paramsProc.Initialize(context);
        }

        private IRMSProcess GetProcessServer()
        {
            return SOLRITRABroker.CreateServer<IRMSProcess>(this.ServerName);
        }

        private SOLRITRAJobInfo GetJobData(SOLRITRAJobID jobId)
        {
            SOLRITRAJobInfo result = new SOLRITRAJobInfo(jobId);
            return result;
        }

        private void UpdateParamsProc(SOLRITRAParamsProc paramsProc, SOLRITRAJobID jobId)
        {
            paramsProc.JobID = jobId;
        }

        private SOLRITRAJobID InternalSubmitJob(SOLRITRAJobExecutionInfo<T> jobInfo, SOLRITRAParamsProc paramsProc, SOLRITRAContext context)
        {
            DateTime date;
            RecurrencePattern recurrence;

            this.LoadExecutionInfo(jobInfo, paramsProc, out date, out recurrence);

            // The job data server is created by a fixed name and disposed right after the call.
            // The process and server names it receives come from paramsProc, as LoadParamsProc set
            // them.
            using (IRMSJobData jobData = SOLRITRABroker.CreateServer<IRMSJobData>("SOLRITRAJobData"))
            {
                return jobData.SubmitJob(
                    context,
                    paramsProc.ProcessName,
                    paramsProc.ServerName,
                    paramsProc,
                    date,
                    recurrence,
                    SOLRITRAProcessType.Normal);
            }
        }

        private void LoadParamsProc(SOLRITRAJobExecutionInfo<T> jobInfo, SOLRITRAParamsProc paramsProc)
        {
            paramsProc.ActionName = this.ActionName;
            paramsProc.ActionModule = this.ActionModule;
            paramsProc.ProcessName = this.ProcessName;
            paramsProc.ServerName = this.ServerName;
            // Runs last, so a subclass can still overwrite the four names copied above.
            this.DoLoadParamsProc(jobInfo.Parameters, paramsProc);
        }

        /// <summary>
        /// Deve carregar as informações do parãmetro <paramref name="jobParam"/> no parãmetro <paramref name="paramsProc"/>.
        /// </summary>
        protected abstract void DoLoadParamsProc(T jobParam, SOLRITRAParamsProc paramsProc);

        private void LoadExecutionInfo(SOLRITRAJobExecutionInfo<T> jobInfo, SOLRITRAParamsProc paramsProc, out DateTime date, out RecurrencePattern recurrence)
        {
            // Notification settings are copied before the schedule is read, so they are set on
            // paramsProc even if the schedule then throws.
            paramsProc.NotifyFluig = jobInfo.Notify;

            paramsProc.NotifyEmail = jobInfo.NotifyEmail;
            paramsProc.NotifyEmailList = this.GetEmailList(jobInfo.NotifyEmailList);

            this.LoadScheduleInfo(jobInfo.Schedule, paramsProc, out date, out recurrence);
        }


        /// <summary>
        /// Splits on commas without trimming or dropping empty parts, so " a,,b" gives " a", "" and
        /// "b". Null, empty or whitespace-only input gives null rather than an empty list.
        /// </summary>
        private List<string> GetEmailList(string mailList)
        {
            if (string.IsNullOrWhiteSpace(mailList))
                return null;

            string[] mails = mailList.Split(new char[] { ',' });
            if (mails.Length == 0)
                return null;

            return new List<string>(mails);
        }

        private void LoadScheduleInfo(SOLRITRAJobScheduleInfo schedule, SOLRITRAParamsProc paramsProc, out DateTime date, out RecurrencePattern rp)
        {
            DateTime now = DateTime.Now;
            // Drops seconds and fractions from local time, so 14:37:52.8 becomes 14:37:00 and an
            // immediate job starts at the current minute.
            now = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);

            paramsProc.Scheduler = SOLRITRASchedulers.JobServer;

            date = this.GetExecutionDateTime(schedule, now);
            rp = this.GetRecurrencePattern(schedule, date);
        }

        /// <summary>
        /// Sync or TODAY starts at the truncated current time and ignores Date and Time; Sync wins
        /// even when Type is DATE. DATE takes the day of Date plus Time, so Time "9:05" gives that
        /// day at 09:05:00 and an empty Time gives midnight. Any other type, null included, throws
        /// with the type shown as text.
        /// </summary>
        private DateTime GetExecutionDateTime(SOLRITRAJobScheduleInfo schedule, DateTime now)
        {
            if (schedule.Sync || schedule.Type == SOLRITRAJobScheduleInfo.TypeOptions.TODAY)
            {
                return now;
            }
            else if (schedule.Type == SOLRITRAJobScheduleInfo.TypeOptions.DATE)
            {
                if (!schedule.Date.HasValue) 
                    throw new SOLRITRAApplicationException(Resources.SLibJobStartDateNotInformed);

                TimeSpan time = this.GetTime(schedule.Time);

                DateTime result = schedule.Date.Value.Date;
                result = result.Add(time);

                return result;
            }
            else
                throw new SOLRITRAApplicationException(string.Format(Resources.SLibJobScheduleTypeIsNotValid, schedule.Type ?? "null"));
        }

        /// <summary>
        /// Empty or whitespace input means midnight. The pattern accepts H:MM or HH:MM with hours 0
        /// to 23, so "7:30" and "07:30" pass while "24:00", "7:5" and "07:30:00" throw. Seconds are
        /// then added, so "7:30" is parsed as "7:30:00".
        /// </summary>
        private TimeSpan GetTime(string time)
        {
            if (string.IsNullOrWhiteSpace(time))
                return TimeSpan.Zero;

            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^([0-9]|0[0-9]|1[0-9]|2[0-3]):[0-5][0-9]$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
            if (!regex.IsMatch(time))
                throw new SOLRITRAApplicationException(string.Format(Resources.SLibJobInvalidTimeFormat, time));

            time += ":00"; // Add "seconds"

            return TimeSpan.Parse(time);
        }

        /// <summary>
        /// Returns null when Repeat is off. Otherwise the cycle and finish are checked first. The
        /// hour and minute given to the pattern come from RepeatTime, not from Time, and an empty
        /// RepeatTime means 00:00. Reassigning date changes only the local copy, not the start time
        /// the caller already holds.
        /// </summary>
        private RecurrencePattern GetRecurrencePattern(SOLRITRAJobScheduleInfo schedule, DateTime date)
        {
            if (schedule.Repeat)
            {
                RecurrencePattern result = null;

                this.ValidateRepeatCycle(schedule.RepeatCycle);
                this.ValidateRepeatFinish(schedule.RepeatFinish);

                date = date.Date.Add(this.GetTime(schedule.RepeatTime));

                // Weekly passes the combined weekday flags and monthly passes a day from 1 to 31;
                // any other repeat type throws with its value.
                switch (schedule.RepeatType)
                {
                    case SOLRITRAJobScheduleInfo.RepeatTypeOptions.DAILY:
                        result = new RecurrencePattern(date.Hour, date.Minute, 24, 0);
                        break;
                    case SOLRITRAJobScheduleInfo.RepeatTypeOptions.WEEKLY:
                        result = new RecurrencePattern(date.Hour, date.Minute, this.GetWeekDays(schedule.RepeatWeekPattern));
                        break;
                    case SOLRITRAJobScheduleInfo.RepeatTypeOptions.MONTHLY:
                        result = new RecurrencePattern(date.Hour, date.Minute, this.GetDay(schedule.RepeatMonthPattern));
                        break;
                    default:
                        throw new SOLRITRAApplicationException(string.Format(Resources.SLibJobInvalidRepeatType, schedule.RepeatType));
                }
                return result;
            }
            else
                return null;
        }

        /// <summary>
        /// Last maps to 31; otherwise Day must lie between 1 and 31, so 0 or 32 throws.
        /// </summary>
        private int GetDay(SOLRITRAJobRepeatMonth repeatMonth)
        {
            int result = repeatMonth.Last ? 31 : repeatMonth.Day;
            if (result < 1 || result > 31)
                throw new SOLRITRAApplicationException(Resources.SLibJobInvalidDay);

            return result;
        }

        /// <summary>
        /// Each selected day adds its flag, so Monday and Friday give Monday | Friday. With no day
        /// selected the result is Weekdays.None, which is returned as is.
        /// </summary>
        private Weekdays GetWeekDays(SOLRITRAJobRepeatWeek repeatWeek)
        {
            Weekdays result = Weekdays.None;

            if (repeatWeek.Sunday) result |= Weekdays.Sunday;
            if (repeatWeek.Monday) result |= Weekdays.Monday;
            if (repeatWeek.Tuesday) result |= Weekdays.Tuesday;
            if (repeatWeek.Wednesday) result |= Weekdays.Wednesday;
            if (repeatWeek.Thursday) result |= Weekdays.Thursday;
            if (repeatWeek.Friday) result |= Weekdays.Friday;
            if (repeatWeek.Saturday) result |= Weekdays.Saturday;

            return result;
        }

        /// <summary>
        /// Only a DATE finish is rejected; any other value, null included, passes.
        /// </summary>
        private void ValidateRepeatFinish(string repeatFinish)
        {
            if (repeatFinish == SOLRITRAJobScheduleInfo.RepeatFinishOptions.DATE)
                throw new SOLRITRAApplicationException(Resources.SLibJobRepeatFinishTypeInvalid);
        }

        /// <summary>
        /// Only a cycle of 1 is accepted; 0 or 2 throws with the value in the message.
        /// </summary>
        private void ValidateRepeatCycle(int cycle)
        {
            if (cycle != 1)
                throw new SOLRITRAApplicationException(string.Format(Resources.SLibJobRepeatCycleNotSupported, cycle));
        }
    }
}
