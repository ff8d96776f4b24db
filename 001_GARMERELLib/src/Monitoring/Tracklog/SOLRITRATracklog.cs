using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace GARMEREL.Lib.Monitoring.Tracklog
{
    /// <summary>
    /// Log (tracklog) do framework. Cada entrada tem um nível, opções (<see cref="LogOption"/>) e um alvo
    /// (<see cref="Target"/>) e vai, conforme as opções, para o arquivo "Tracklog_aaaaMMdd.log" da pasta de log
    /// e/ou para System.Diagnostics.Trace.
    /// <para>
    /// A mensagem pode ser um modelo: "{Nome}" ou "{0}" são trocados pelos argumentos, na ordem em que aparecem
    /// ("{{" e "}}" são chaves literais).
    /// </para>
    /// </summary>
    public static class SOLRITRATracklog
    {
        #region Níveis

        private enum Level
        {
            Verbose,
            Debug,
            Information,
            Warning,
            Error
        }

        #endregion

        #region Configuração

        /// <summary>
        /// Nível mínimo gravado: Verbose e Debug ficam de fora.
        /// Não vem do Settings.
        /// </summary>
        private const Level MinimumLevel = Level.Information;

        private const string FilePrefix = "Tracklog";

        private static string _logPath;

        /// <summary>
        /// Pasta dos arquivos de log. Padrão: pasta "Log" ao lado dos assemblies
        /// (o LOGPATH do Settings não a muda).
        /// </summary>
        public static string LogPath
        {
            get
            {
                return _logPath ?? (_logPath = Path.Combine(SOLRITRAUtils.GetAssemblyPath(typeof(SOLRITRATracklog).Assembly), "Log"));
            }
            set
            {
                _logPath = value;
            }
        }

        #endregion

        #region Verbose

        public static void Verbose(LogOption option, Target target, string message, params object[] args)
        {
            Write(Level.Verbose, option, target, message, null, args, null);
        }

        public static void Verbose(LogOption option, string message, Target target)
        {
            Write(Level.Verbose, option, target, message, null, null, null);
        }

        #endregion

        #region Debug

        public static void Debug(LogOption option, Target target, string message, params object[] args)
        {
            Write(Level.Debug, option, target, message, null, args, null);
        }

        public static void Debug(Target target, string message)
        {
            Write(Level.Debug, LogOption.None, target, message, null, null, null);
        }

        #endregion

        #region Information

        public static void Information(LogOption option, Target target, string message, params object[] args)
        {
            Write(Level.Information, option, target, message, null, args, null);
        }

        #endregion

        #region Warning

        public static void Warning(LogOption option, Target target, string message, params object[] args)
        {
            Write(Level.Warning, option, target, message, null, args, null);
        }

        public static void Warning(LogOption option, Target target, string message, Exception exception, params object[] args)
        {
            Write(Level.Warning, option, target, message, exception, args, null);
        }

        /// <param name="method">Método de origem; preenche "{method}" na mensagem.</param>
        public static void Warning(Target target, string message, Exception exception = null, [CallerMemberName] string method = null)
        {
            Write(Level.Warning, LogOption.None, target, message, exception, null, method);
        }

        #endregion

        #region Error

        public static void Error(LogOption option, Target target, string message, params object[] args)
        {
            Write(Level.Error, option, target, message, null, args, null);
        }

        public static void Error(LogOption option, Target target, string message, Exception exception, params object[] args)
        {
            Write(Level.Error, option, target, message, exception, args, null);
        }

        public static void Error(LogOption option, Target target, Exception exception, string message = null)
        {
            Write(Level.Error, option, target, message ?? exception?.Message, exception, null, null);
        }

        public static void Error(Target target, string message, Exception exception)
        {
            Write(Level.Error, LogOption.None, target, message, exception, null, null);
        }

        #endregion

        #region Gravação

        private static void Write(Level level, LogOption option, Target target, string message, Exception exception, object[] args, string method)
        {
            if (level < MinimumLevel)
                return;

            string line = FormatLine(level, option, target, Render(message, args, method), exception);

            if (WritesTo(option, LogOption.File))
                SOLRITRALogFile.AppendLine(null, FilePrefix, line);

            if (WritesTo(option, LogOption.TraceOutputOnly))
                Trace.WriteLine(line);
        }

        /// <summary>
        /// Indica se a entrada vai para o destino. Sem destino explícito nas opções, vai para todos.
        /// </summary>
        private static bool WritesTo(LogOption option, LogOption destination)
        {
            LogOption destinations = option & LogOption.Both;
            return destinations == LogOption.None || (destinations & destination) == destination;
        }

        private static string FormatLine(Level level, LogOption option, Target target, string text, Exception exception)
        {
            var line = new StringBuilder();
            line.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
            line.Append(" [").Append(level).Append(']');
            line.Append(" [").Append(Thread.CurrentThread.ManagedThreadId).Append(']');
            line.Append(' ').Append(target != null ? target.Name : "-");
            line.Append(" - ").Append(text);

            if (exception != null)
            {
                if ((option & LogOption.NoFormatStackTrace) == LogOption.NoFormatStackTrace)
                    line.Append(" | ").Append(exception.GetType().FullName).Append(": ").Append(exception.Message);
                else
                    line.AppendLine().Append(exception);
            }

            return line.ToString();
        }

        #endregion

        #region Modelo da mensagem

        private static readonly Regex Placeholder = new Regex(@"\{\{|\}\}|\{(?<name>[A-Za-z0-9_@]+)(?::(?<format>[^{}]*))?\}", RegexOptions.Compiled);

        /// <summary>
        /// Troca os marcadores do modelo pelos argumentos: "{n}" pelo argumento n, os demais pelo próximo argumento
        /// e "{method}" pelo método de origem, quando informado. Sem argumentos, a mensagem fica como está.
        /// </summary>
        private static string Render(string message, object[] args, string method)
        {
            if (message == null)
                return string.Empty;
            if ((args == null || args.Length == 0) && method == null)
                return message;

            args = args ?? new object[0];
            int next = 0;
            return Placeholder.Replace(message, match =>
            {
                if (match.Value == "{{")
                    return "{";
                if (match.Value == "}}")
                    return "}";

                string name = match.Groups["name"].Value;
                object value;
                int index;
                if (method != null && name == "method")
                    value = method;
                else if (int.TryParse(name, NumberStyles.None, CultureInfo.InvariantCulture, out index) && index < args.Length)
                    value = args[index];
                else if (next < args.Length)
                    value = args[next++];
                else
                    return match.Value;

                string format = match.Groups["format"].Success ? match.Groups["format"].Value : null;
                var formattable = value as IFormattable;
                if (formattable != null && format != null)
                    return formattable.ToString(format, CultureInfo.CurrentCulture);
                return value == null ? "null" : value.ToString();
            });
        }

        #endregion
    }
}
