/*
 * Describes when a job repeats and computes its next run time. The constructors check the one
 * input each recurrence type relies on, while the public setters let any combination be set
 * afterwards, so GetNextRun checks again and throws when the data cannot produce a time. Every
 * type anchors on Hour:Minute: Interval steps a fixed span from that time, Weekly scans the coming
 * days against a weekday bitmask, and Monthly clamps the day to the length of the month.
 */
using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Periodicidade de um job: a cada intervalo de horas/minutos, em dias da semana ou em um dia do mês,
    /// sempre no horário Hour:Minute.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class RecurrencePattern
    {
        #region Tipos
        /// <summary>
        /// Tipo de recorrência (coluna TIPORECORRENCIA de GJOBX).
        /// </summary>
        public enum RecurrenceType
        {
            Interval = 0,
            Weekly = 1,
            Monthly = 2
        }
        #endregion

        #region Construtores
        /// <summary>
        /// With no arguments, Type defaults to Interval with a zero interval, so GetNextRun throws
        /// until the properties are filled in.
        /// </summary>
        public RecurrencePattern()
        {
        }

        /// <summary>
        /// Recorrência por intervalo (ex.: diária = 24 horas e 0 minutos).
        /// </summary>
        public RecurrencePattern(int hour, int minute, int intervalHours, int intervalMinutes)
        {
            // Only the combined length is checked: 0h 0m throws, while 1h and -30m gives 30
            // minutes and passes. Hour and Minute are not range-checked.
            if (intervalHours * 60 + intervalMinutes <= 0)
                throw new ArgumentException("O intervalo da recorrência deve ser maior que zero.");
            Type = RecurrenceType.Interval;
            Hour = hour;
            Minute = minute;
            IntervalHours = intervalHours;
            IntervalMinutes = intervalMinutes;
        }

        /// <summary>
        /// Recorrência semanal nos dias informados.
        /// </summary>
        public RecurrencePattern(int hour, int minute, Weekdays weekdays)
        {
            if (weekdays == Weekdays.None)
                throw new ArgumentException("Informe ao menos um dia da semana para a recorrência.");
            Type = RecurrenceType.Weekly;
            Hour = hour;
            Minute = minute;
            Weekdays = weekdays;
        }

        /// <summary>
        /// Recorrência mensal no dia informado (31 = último dia do mês).
        /// </summary>
        public RecurrencePattern(int hour, int minute, int day)
        {
            // Days 29 to 31 are accepted here and then reduced to the month's last day in
            // GetNextRun.
            if (day < 1 || day > 31)
                throw new ArgumentException("O dia da recorrência mensal deve estar entre 1 e 31.");
            Type = RecurrenceType.Monthly;
            Hour = hour;
            Minute = minute;
            Day = day;
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// Only the fields used by Type affect GetNextRun. The others keep whatever values they
        /// hold.
        /// </summary>
        [DataMember]
        public RecurrenceType Type { get; set; }

        [DataMember]
        public int Hour { get; set; }

        [DataMember]
        public int Minute { get; set; }

        [DataMember]
        public int IntervalHours { get; set; }

        [DataMember]
        public int IntervalMinutes { get; set; }

        [DataMember]
        public Weekdays Weekdays { get; set; }

        [DataMember]
        public int Day { get; set; }
        #endregion

        #region Próxima execução
        /// <summary>
        /// Retorna a primeira execução estritamente posterior a <paramref name="after"/>.
        /// </summary>
        public DateTime GetNextRun(DateTime after)
        {
            // Hour and Minute are added as offsets, so an Hour of 25 lands at 01:00 on the
            // following day.
            DateTime baseTime = after.Date.AddHours(Hour).AddMinutes(Minute);
            switch (Type)
            {
                case RecurrenceType.Interval:
                    {
                        TimeSpan interval = new TimeSpan(IntervalHours, IntervalMinutes, 0);
                        // This is checked again because the setters can leave a zero or negative
                        // interval after construction.
                        if (interval <= TimeSpan.Zero)
                            throw new InvalidOperationException("O intervalo da recorrência deve ser maior que zero.");
                        DateTime next = baseTime;
                        // The schedule is a grid anchored at Hour:Minute. With anchor 08:00,
                        // interval 2h and after 05:30, the loop steps back to 06:00 and stops,
                        // because 04:00 is not later than 05:30.
                        if (next > after)
                        {
                            while (next - interval > after)
                                next -= interval;
                            return next;
                        }
                        // With after at 10:00, anchor 08:00 and interval 2h: 2h / 2h = 1, plus 1
                        // gives 2 steps, so the result is 12:00. The extra step keeps the result
                        // strictly later than after.
                        long steps = (after - next).Ticks / interval.Ticks + 1;
                        return next.AddTicks(steps * interval.Ticks);
                    }
                case RecurrenceType.Weekly:
                    // Eight days are checked, 0 to 7, so the same weekday next week is reached
                    // when today's time has already passed. For example, Monday only, after Monday
                    // 10:00, Hour 8 gives the next Monday at 08:00.
                    for (int i = 0; i <= 7; i++)
                    {
                        DateTime candidate = baseTime.AddDays(i);
                        if (candidate > after && (Weekdays & ToWeekdays(candidate.DayOfWeek)) != 0)
                            return candidate;
                    }
                    // This is reached only when no bit of Weekdays matches any of the seven day
                    // bits.
                    throw new InvalidOperationException("Nenhum dia da semana informado na recorrência.");
                case RecurrenceType.Monthly:
                    {
                        DateTime month = new DateTime(after.Year, after.Month, 1);
                        for (int i = 0; i < 2; i++)
                        {
                            DateTime m = month.AddMonths(i);
                            // For example, Day 31 in February 2023 becomes 28. A Day below 1 makes
                            // the DateTime constructor on the next line throw.
                            int day = Math.Min(Day, DateTime.DaysInMonth(m.Year, m.Month));
                            // Unlike baseTime, this constructor throws when Hour is above 23 or
                            // Minute is above 59.
                            DateTime candidate = new DateTime(m.Year, m.Month, day, Hour, Minute, 0);
                            if (candidate > after)
                                return candidate;
                        }
                        throw new InvalidOperationException("Recorrência mensal inválida.");
                    }
                default:
                    throw new InvalidOperationException("Tipo de recorrência desconhecido.");
            }
        }

        private static Weekdays ToWeekdays(DayOfWeek day)
        {
            // DayOfWeek runs from Sunday = 0 to Saturday = 6, so the bit tested is 1 for Sunday
            // through 64 for Saturday.
            return (Weekdays)(1 << (int)day);
        }
        #endregion
    }
}
