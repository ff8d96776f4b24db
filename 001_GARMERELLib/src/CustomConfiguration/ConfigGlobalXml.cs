/*
 * Loads and edits named section groups of one configuration file, which may be local or fetched
 * over HTTP. The static ConfigurationFile setter chooses the source. For an address beginning with
 * "http", GetConfigurationFileName downloads the file once into a temp file through DownloadConfig
 * and reuses that copy afterwards, or falls back to the application's own config file on error.
 * The private constructor runs only through the CreateSettingsFactoryInternal singleton. It picks
 * a section group by trying progressively more general names from GetFullName, GetDefaultName,
 * GetDefaultDomainName and the constant default, and stores the winner in static state that
 * GetAppSettings reads. The remaining members reopen the file on every call to read, replace or
 * delete groups by name.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Collections.Specialized;
using System.IO;
using System.Configuration;
using System.Diagnostics;
using GARMEREL.Lib.Properties;
using System.Net;

namespace GARMEREL.Lib.CustomConfiguration
{
    public class ConfigGlobalXml
    {
        #region VARIAVEIS

        /// <summary>
        /// Last-resort group name, tried after every computed name has failed.
        /// </summary>
        private const string _defautlName = "RM_TODOS_DEFAULT";
        /// <summary>
        /// Singleton built on the first factory call. Later calls return it without reloading, even
        /// if the configured path has changed.
        /// </summary>
        private static ConfigGlobalXml instance;
        /// <summary>
        /// Set only by the constructor. It stays null when no candidate group exists or loading
        /// failed.
        /// </summary>
        private static CustomConfigurationSectionGroup currentSettingsGroup;
        /// <summary>
        /// Cached by GetFullName, but FormateFullName also overwrites it. After SaveGroup,
        /// GetFullName returns the name of the group just saved.
        /// </summary>
        private static string strongName;
        private static string _configurationFile = String.Empty;
        /// <summary>
        /// Once set, this is never cleared, so every later call uses it; that includes the
        /// application config chosen after a failed download.
        /// </summary>
        private static string DownloadedFileName = null; //arquivo local de config que faz o download do config do webserver.

        /// <summary>
        /// Setting a new path does not reset DownloadedFileName, so a second http address keeps
        /// using the file downloaded for the first.
        /// </summary>
        internal static string ConfigurationFile
        {
            set { _configurationFile = value; }
        }

        #endregion VARIAVEIS

        #region METODOS ESTÁTICOS

        private static string GetConfigurationFileName()
        {
            string configFile = _configurationFile;
            // Only sources beginning with "http" trigger a download; anything else is treated as a
            // local path.
            if (!String.IsNullOrEmpty(configFile) && configFile.StartsWith("http"))
            {
                if (!String.IsNullOrEmpty(DownloadedFileName))
                {
                    //obtenho o config da última consulta.
                    configFile = DownloadedFileName;
                }
                else
                {
                    //faz o download do config do servidor.
                    DownloadedFileName = System.IO.Path.GetTempFileName();
                    try
                    {
                        DownloadConfig(configFile, DownloadedFileName);
                        configFile = DownloadedFileName;
                    }
                    catch (Exception e)
                    {
                        //em caso de erro, aponta para o arquivo de configuração da aplicação.
                        DownloadedFileName = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                        SOLRITRAMessage.ShowError("Ocorreu um erro baixando o arquivo de configuração " + configFile + Environment.NewLine + "Erro: " + e.Message);
                        configFile = DownloadedFileName;
                    }

                }
            }

            // Returns null when the resolved file does not exist; SettingsFactory turns that into
            // FileNotFoundException.
            return File.Exists(configFile) ? configFile : null;
        }

        private static void DownloadConfig(string address, string fileName)
        {
            // Uses the system proxy with the current user's default network credentials.
            WebClient client = new WebClient { Proxy = WebRequest.GetSystemWebProxy() };
            client.Proxy.Credentials = CredentialCache.DefaultNetworkCredentials;

            // Only what SOLRITRAUtils.GetHostName returns for the address is kept, and the fixed
            // service path is appended to it, so any path in the configured address is discarded.
            string server = SOLRITRAUtils.GetHostName(address, false);
            string wsUpdateAddress = server + "/wsUpdate/DownloadConfig";

            byte[] configConn = client.DownloadData(wsUpdateAddress);

            // Overwrites the target file with the downloaded bytes.
            File.WriteAllBytes(fileName, configConn);
        }

        #endregion METODOS ESTÁTICOS

        #region CONSTRUTORES
        /// <summary>
        /// Construtor vazio da classe.
        /// </summary>
        private ConfigGlobalXml()
        {
            string ConfigurationFile = GetConfigurationFileName();

            var configFile = new ExeConfigurationFileMap();
            configFile.ExeConfigFilename = ConfigurationFile;

            try
            {
                System.Configuration.Configuration config =
                    ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);
                string SectionStrongName = GetFullName();

                currentSettingsGroup =
                    config.GetSectionGroup(SectionStrongName) as CustomConfigurationSectionGroup;
                Trace.Write("Configuração carregada: " + SectionStrongName);

                // Fallback chain. For application "SALES", domain "CORP" and host "PC1", the names
                // tried are SALES_CORP_PC1, SALES_CORP_DEFAULT, SALES_TODOS_DEFAULT, then the
                // constant default.
                if (currentSettingsGroup == null)
                {

                    //Se não achou procura a default valida pelo Processo
                    currentSettingsGroup = config.GetSectionGroup(GetDefaultName()) as CustomConfigurationSectionGroup;
                    Trace.Write("Configuração carregada: " + GetDefaultName());

                    if (currentSettingsGroup == null)
                    {
                        //Depois procura a default valida pelo Dominio
                        currentSettingsGroup = config.GetSectionGroup(GetDefaultDomainName()) as CustomConfigurationSectionGroup;
                        Trace.Write("Configuração carregada: " + GetDefaultDomainName());

                        if (currentSettingsGroup == null)
                        {
                            //E por ultimo procura a default valida por TODOS
                            currentSettingsGroup = config.GetSectionGroup(_defautlName) as CustomConfigurationSectionGroup;
                            Trace.Write("Configuração carregada: RM_TODOS_DEFAULT");

                            if (currentSettingsGroup == null)
                            {
                                Trace.Write(string.Format(Resources.SLibErroConfigGlobal, _configurationFile, SectionStrongName));
                                // Returning here leaves currentSettingsGroup null, so
                                // GetAppSettings yields an empty collection.
                                return;
                            }
                        }
                    }

                    // Checked only when a fallback group was used, since this code sits inside the
                    // branch where the exact name was missing.
                    Boolean isAutoTag = false;

                    try
                    {
                        // A missing CONFIGAUTOGENERATE key counts as false; a conversion error is
                        // traced and also leaves it false.
                        isAutoTag = SOLRITRAConvert.ToBoolean((currentSettingsGroup.AppSettings.Settings["CONFIGAUTOGENERATE"] == null) ? "false" : currentSettingsGroup.AppSettings.Settings["CONFIGAUTOGENERATE"].Value);
                    }
                    catch (Exception e)
                    {
                        Trace.Write(string.Format(Resources.SLibErroConfigGlobalAutoGenerate, SectionStrongName, e.Message));
                    }

                    // Copies the fallback group's settings into a new group under the exact name
                    // and saves the file, so the next load finds the specific group directly.
                    if (isAutoTag)
                    {
                        var autoConfig = new CustomConfigurationSectionGroup();
                        config.SectionGroups.Add(SectionStrongName, autoConfig);
                        autoConfig.AppSettings = currentSettingsGroup.AppSettings;
                        config.Save();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure here is only traced; the instance is still created, possibly with no
                // group loaded.
                Trace.Write(ex.Message);
            }
        }

        /// <summary>
        /// Returns a fresh copy of the loaded group's settings, or an empty collection when none
        /// was loaded.
        /// </summary>
        public NameValueCollection GetAppSettings()
        {
            var obj = new NameValueCollection();
            if (currentSettingsGroup == null)
                return obj;

            foreach (KeyValueConfigurationElement setting in currentSettingsGroup.AppSettings.Settings)
            {
                obj.Add(setting.Key, setting.Value);
            }
            return obj;
        }

        public static ConfigGlobalXml SettingsFactory()
        {
            // Resolving the file name first also performs any pending download, and the existence
            // check runs before the singleton is built.
            string ConfigurationFile = GetConfigurationFileName();

            if (String.IsNullOrEmpty(ConfigurationFile))
                throw new FileNotFoundException(_configurationFile);

            return CreateSettingsFactoryInternal();
        }

        /// <summary>
        /// Sets the path without checking that the file exists. If the singleton already exists,
        /// its loaded group is not refreshed.
        /// </summary>
        public static ConfigGlobalXml SettingsFactory(string fullPathToConfigFile)
        {
            ConfigurationFile = fullPathToConfigFile;
            return CreateSettingsFactoryInternal();
        }

        internal static ConfigGlobalXml CreateSettingsFactoryInternal()
        {
            if (instance == null)
            {
                instance = new ConfigGlobalXml();
            }
            return instance;
        }

        public static System.ServiceModel.Configuration.ServiceModelSectionGroup GetWCFMainConfigurationSection()
        {
            // With no file configured, the application's own executable configuration is read
            // instead of a mapped file.
            System.ServiceModel.Configuration.ServiceModelSectionGroup mainGroup = new System.ServiceModel.Configuration.ServiceModelSectionGroup();
            if (!string.IsNullOrEmpty(_configurationFile))
            {
                string ConfigurationFile = GetConfigurationFileName();

                var configFile = new ExeConfigurationFileMap();
                configFile.ExeConfigFilename = ConfigurationFile;

                mainGroup = System.ServiceModel.Configuration.ServiceModelSectionGroup.GetSectionGroup(
                        ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None));
            }
            else
                mainGroup = System.ServiceModel.Configuration.ServiceModelSectionGroup.GetSectionGroup(
                        ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None));
            return mainGroup;
        }

        public XDocument GetAllGroups()
        {
            // Loads the whole file as XML, so every group is visible regardless of its section
            // type.
            string ConfigurationFile = GetConfigurationFileName();

            return XDocument.Load(ConfigurationFile);
        }

        public ConfigurationSectionGroup GetGroup(string sectionGroup)
        {
            string ConfigurationFile = GetConfigurationFileName();

            var configFile = new ExeConfigurationFileMap();
            configFile.ExeConfigFilename = ConfigurationFile;

            System.Configuration.Configuration config =
                ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);

            // Returns null when no group with that name exists.
            return config.GetSectionGroup(sectionGroup);
        }

        public void SaveGroup(string appName, string domainName,string machineName, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string,string>> appSettings, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> environments)
        {
            string ConfigurationFile = GetConfigurationFileName();

            ExeConfigurationFileMap configFile = new ExeConfigurationFileMap();
            configFile.ExeConfigFilename = ConfigurationFile;

            System.Configuration.Configuration config =
                ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);

            // Builds the name as application_domain_machine, skipping the separator after an empty
            // part, and upper-cases it.
            string SectionStrongName = FormateFullName(appName, domainName, machineName);

            var existingGroup =
                config.GetSectionGroup(SectionStrongName) as CustomConfigurationSectionGroup;

            // The existing group is removed first so the saved group holds exactly the settings
            // passed in, with no leftovers.
            if (existingGroup != null)
                config.SectionGroups.Remove(SectionStrongName);


            var group = new CustomConfigurationSectionGroup();

            config.SectionGroups.Add(SectionStrongName, group);
            group.AppSettings = new AppSettingsSection();
            
            foreach (var setting in appSettings)
            {
                group.AppSettings.Settings.Add(setting.Key, setting.Value);
            }

            // A single save writes both the removal and the new group.
            config.Save();
           
        }
        
        public void DeleteGroup(System.Collections.Generic.List<string> pks)
        {
            string ConfigurationFile = GetConfigurationFileName();

            ExeConfigurationFileMap configFile = new ExeConfigurationFileMap();
            configFile.ExeConfigFilename = ConfigurationFile;

            System.Configuration.Configuration config =
                ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);

            // Names with no matching group are skipped; all deletions are saved together at the
            // end.
            foreach (string item in pks)
            {
                var itemGroup =
                    config.GetSectionGroup(item) as CustomConfigurationSectionGroup;

                if (itemGroup != null)
                {
                    config.SectionGroups.Remove(item);
                }
            }
            config.Save();
        }

        /// <summary>
        /// Faz a formatacao do nome completo da Secao do arquivo de Configuracao.
        /// </summary>
        private string GetFullName()
        {
            // Computed once and cached in the static field for later calls.
            if (string.IsNullOrEmpty(strongName))
            {
                string cSeparador = "_";
                // Despite the variable's name, this holds the DNS domain name, upper-cased.
                string machineName = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().DomainName.ToUpper();
                string processName = string.Empty;

                //Se a variavel de ambiente nao estiver definida, usa o nome da maquina
                if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ValrelinConfigGlobalKey", EnvironmentVariableTarget.Machine)))
                    processName = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().HostName.ToUpper();
                else
                    processName = Environment.GetEnvironmentVariable("ValrelinConfigGlobalKey", EnvironmentVariableTarget.Machine);

                string sDefName = string.Empty;
                // The first part comes from the configuration file's name: two known file names
                // map to fixed prefixes, and any other uses the application name with "vshost."
                // removed.
                if (Path.GetFileName(System.AppDomain.CurrentDomain.SetupInformation.ConfigurationFile) == "GARMEREL.Glb.PlanilhaNet.API.dll.config")
                    sDefName = "GARMEREL.Glb.PlanilhaNet.API";
                else if (Path.GetFileName(System.AppDomain.CurrentDomain.SetupInformation.ConfigurationFile) == "web.config")
                    sDefName = "Corpore.Net";
                else
                    sDefName = AppDomain.CurrentDomain.SetupInformation.ApplicationName.Replace("vshost.", "");

                // A separator is added only after a non-empty part. An empty prefix with domain
                // "CORP" and host "PC1" gives "CORP_PC1".
                strongName = sDefName;
                strongName += String.IsNullOrEmpty(sDefName) ? String.Empty : cSeparador;
                strongName += machineName;
                strongName += String.IsNullOrEmpty(machineName) ? String.Empty : cSeparador;
                strongName += processName;
            }
            // Upper-cased on return, which also covers an environment-variable value stored in its
            // original case.
            return strongName.ToUpper();
        }

        private string FormateFullName(string appName, string domainName, string machineName)
        {
            string cSeparador = "_";

            // Writes into the shared static field, changing what GetFullName returns afterwards.
            strongName = appName;
            strongName += String.IsNullOrEmpty(appName) ? String.Empty : cSeparador;
            strongName += domainName;
            strongName += String.IsNullOrEmpty(domainName) ? String.Empty : cSeparador;
            strongName += machineName;

            return strongName.ToUpper();
        }

        private string GetDefaultName()
        {
            // A local variable that hides the static field, so this method leaves the cached full
            // name untouched.
            string strongName;

            string cSeparador = "_";
            string machineName = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().DomainName.ToUpper();
            string processName = string.Empty;

            string sDefName = string.Empty;
            if (Path.GetFileName(System.AppDomain.CurrentDomain.SetupInformation.ConfigurationFile) == "GARMEREL.Glb.PlanilhaNet.API.dll.config")
                sDefName = "GARMEREL.Glb.PlanilhaNet.API";
            else if (Path.GetFileName(System.AppDomain.CurrentDomain.SetupInformation.ConfigurationFile) == "web.config")
                sDefName = "Corpore.Net";
            else
                sDefName = AppDomain.CurrentDomain.SetupInformation.ApplicationName.Replace("vshost.", "");

            strongName = sDefName;
            strongName += String.IsNullOrEmpty(sDefName) ? String.Empty : cSeparador;
            strongName += machineName;
            strongName += String.IsNullOrEmpty(machineName) ? String.Empty : cSeparador;
            // Same prefix and domain as GetFullName, but ending in DEFAULT instead of the host,
            // for example SALES_CORP_DEFAULT.
            strongName += "DEFAULT";

            return strongName.ToUpper();
        }

        private string GetDefaultDomainName()
        {
            string strongName;

            string cSeparador = "_";
            string machineName = "TODOS";
            string processName = string.Empty;

            string sDefName = string.Empty;
            if (Path.GetFileName(System.AppDomain.CurrentDomain.SetupInformation.ConfigurationFile) == "GARMEREL.Glb.PlanilhaNet.API.dll.config")
                sDefName = "GARMEREL.Glb.PlanilhaNet.API";
            else if (Path.GetFileName(System.AppDomain.CurrentDomain.SetupInformation.ConfigurationFile) == "web.config")
                sDefName = "Corpore.Net";
            else
                sDefName = AppDomain.CurrentDomain.SetupInformation.ApplicationName.Replace("vshost.", "");

            strongName = sDefName;
            strongName += String.IsNullOrEmpty(sDefName) ? String.Empty : cSeparador;
            strongName += machineName;
            strongName += String.IsNullOrEmpty(machineName) ? String.Empty : cSeparador;
            strongName += "DEFAULT";

            return strongName.ToUpper();
        }

        #endregion METODOS
    }
}
