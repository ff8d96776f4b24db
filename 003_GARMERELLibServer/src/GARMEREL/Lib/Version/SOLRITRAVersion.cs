using System;
using System.Diagnostics;
using System.Globalization;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GARMEREL.Lib.ConfigOptions;
using Newtonsoft.Json;

namespace GARMEREL.Lib.Version
{
    /// <summary>
    /// Versão do produto, lida da versão dos assemblies, e envio da versão e do status do Host ao VALRELIN Update.
    /// </summary>
    public static class SOLRITRAVersion
    {
        #region Tipos

        /// <summary>
        /// Parte da versão (Major.Minor.Release.Build) até a qual as versões são comparadas.
        /// </summary>
        public enum VersionType
        {
            Major = 1,
            Minor = 2,
            Release = 3,
            Build = 4
        }

        #endregion

        #region Variáveis

        private const string VersionUrl = "api/v1/HostVersion";
        private const string HostStatusUrl = "api/v1/HostStatus";
        private static readonly TimeSpan HostStatusInterval = TimeSpan.FromMinutes(10);

        private static readonly Lazy<string> _corporeVersion = new Lazy<string>(() => GetAssemblyVersion(typeof(SOLRITRAVersion).Assembly));
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private static readonly object _lock = new object();
        private static Thread _hostStatusThread;

        #endregion

        #region Versões

        /// <summary>
        /// Versão do produto (Major.Minor.Release.Build), a versão de arquivo do assembly do servidor.
        /// </summary>
        public static string CorporeVersion
        {
            get { return _corporeVersion.Value; }
        }

        /// <summary>
        /// Versão completa (as quatro partes) do produto.
        /// </summary>
        public static string GetCompleteVersion()
        {
            return CorporeVersion;
        }

        /// <summary>
        /// Versão completa seguida da identificação da geração (build) do produto, quando os assemblies a trazem
        /// (versão informativa "versão+identificação").
        /// </summary>
        public static string GetCompleteVersionWithDG()
        {
            var attribute = typeof(SOLRITRAVersion).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
            int index = attribute == null ? -1 : attribute.InformationalVersion.IndexOf('+');
            return index < 0 ? GetCompleteVersion() : GetCompleteVersion() + attribute.InformationalVersion.Substring(index);
        }

        /// <summary>
        /// Versão do GARMEREL.Lib.
        /// </summary>
        public static string GetLibVersion()
        {
            return GetAssemblyVersion(typeof(Settings).Assembly);
        }

        /// <summary>
        /// Versão atual do sistema informado. Todos os sistemas são distribuídos com o produto, na versão dele.
        /// </summary>
        /// <param name="codSistema">Código do sistema (GSISTEMA.CODSISTEMA)</param>
        public static string GetCurrentVersion(string codSistema)
        {
            return CorporeVersion;
        }

        /// <summary>
        /// Compara duas versões numéricas ("12.1.2205.35") até a parte informada. Partes ausentes valem zero.
        /// </summary>
        /// <returns>Negativo quando version1 é menor, zero quando iguais e positivo quando version1 é maior</returns>
        public static int CompareVersions(string version1, string version2, VersionType versionType)
        {
            string[] parts1 = (version1 ?? string.Empty).Trim().Split('.');
            string[] parts2 = (version2 ?? string.Empty).Trim().Split('.');

            for (int i = 0; i < (int)versionType; i++)
            {
                int result = GetVersionPart(parts1, i).CompareTo(GetVersionPart(parts2, i));
                if (result != 0)
                    return result;
            }
            return 0;
        }

        /// <summary>
        /// Endereço base da ajuda (wiki) desta versão: o parâmetro de sistema HelpWikiUrl, sem a barra final.
        /// Vazio quando o parâmetro não foi informado.
        /// </summary>
        public static string GetHelpVersionBaseUrl()
        {
            SOLRITRASystemParameter<string> parameter = SOLRITRASystemParameter<string>.GetParameter(SystemParameters.HelpWikiUrl);
            return SOLRITRAConvert.ToString(parameter?.Value).Trim().TrimEnd('/');
        }

        #endregion

        #region VALRELIN Update

        /// <summary>
        /// Envia a versão do Host ao VALRELIN Update (TOTVSUPDATEURL). Sem o endereço configurado, nada é feito.
        /// O envio não bloqueia a subida do Host e um erro nele só é registrado no trace.
        /// </summary>
        public static void SendVersionToValrelinUpdate()
        {
            string address = GetValrelinUpdateAddress();
            if (address == null)
                return;

            var version = new
            {
                MachineName = Environment.MachineName,
                Version = CorporeVersion,
                CompleteVersion = GetCompleteVersionWithDG(),
                LibVersion = GetLibVersion()
            };
            Task.Run(() => Post(address + VersionUrl, version));
        }

        /// <summary>
        /// Inicia a thread que informa periodicamente ao VALRELIN Update (TOTVSUPDATEURL) que o Host está no ar.
        /// Sem o endereço configurado, nada é feito. Só uma thread é iniciada por processo.
        /// </summary>
        public static void StartHostStatusReportingThread()
        {
            string address = GetValrelinUpdateAddress();
            if (address == null)
                return;

            lock (_lock)
            {
                if (_hostStatusThread != null)
                    return;

                _hostStatusThread = new Thread(() => ReportHostStatus(address))
                {
                    IsBackground = true,
                    Name = "SOLRITRAVersion.HostStatus"
                };
                _hostStatusThread.Start();
            }
        }

        #endregion

        #region Métodos privados

        private static string GetAssemblyVersion(Assembly assembly)
        {
            var attribute = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>();
            return attribute != null ? attribute.Version : assembly.GetName().Version.ToString();
        }

        private static long GetVersionPart(string[] parts, int index)
        {
            long value;
            if (index >= parts.Length || !long.TryParse(parts[index], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                return 0;
            return value;
        }

        private static string GetValrelinUpdateAddress()
        {
            string address = Settings.Default.GetValue<string>(RMSCONFIGOPTIONSENUM.TOTVSUPDATEURL);
            if (string.IsNullOrWhiteSpace(address))
                return null;
            return address.Trim().EndsWith("/") ? address.Trim() : address.Trim() + "/";
        }

        private static void ReportHostStatus(string address)
        {
            DateTime startTime = DateTime.Now;
            while (true)
            {
                Post(address + HostStatusUrl, new
                {
                    MachineName = Environment.MachineName,
                    Version = CorporeVersion,
                    StartTime = startTime,
                    ReportTime = DateTime.Now
                });
                Thread.Sleep(HostStatusInterval);
            }
        }

        private static void Post(string url, object data)
        {
            try
            {
                using (var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json"))
                using (HttpResponseMessage response = _client.PostAsync(url, content).Result)
                {
                    response.EnsureSuccessStatusCode();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("Erro ao enviar ao VALRELIN Update ({0}): {1}", url, e.GetBaseException().Message));
            }
        }

        #endregion
    }
}
