/*
 * Replaces the process-wide .NET configuration system so that reads of appSettings return the
 * local settings overlaid with values from a central source. Install chooses that source from two
 * initialization settings: a configuration-global service or a shared XML file handled by
 * ConfigGlobalXml. It stores the choice as a resolver function, and when neither setting is
 * present nothing is replaced. The replacement keeps a standard client configuration system for
 * every other section and for refresh calls, and caches the merged appSettings until that section
 * is refreshed.
 */
using System;
using System.Collections.Specialized;
using System.Configuration.Internal;
using System.IO;
using System.Reflection;
using System.Configuration;
using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.CustomConfiguration.Extensions;

namespace GARMEREL.Lib.CustomConfiguration
{
    public sealed class ConfigSystem : IInternalConfigSystem
    {
        /// <summary>
        /// The name of the appSettings section.
        /// </summary>
        public const string AppSettingsSectionName = "appSettings";

        #region PUBLIC STATIC METHODS

        private static Func<NameValueCollection> _configResolver;
        private static IInternalConfigSystem _clientConfigSystem;
        private object _appSettingsCache;

        public bool SupportsUserConfig { get { return _clientConfigSystem.SupportsUserConfig; } }

        public static void Install()
        {
            string path = Settings.Initialization["CONFIGPATH"];
            string address = Settings.Initialization["CONFIGGLOBALADDRESS"];

            // A path takes precedence: the global service is used only when the path is empty and
            // an address is given.
            bool isConfigGlobal = String.IsNullOrEmpty(path) && !String.IsNullOrEmpty(address);
            bool useConfigFile = !String.IsNullOrEmpty(path);

            if (isConfigGlobal)
            {
                _configResolver = () => GARMEREL.Lib.Configuration.ConfigGlobal.ConfigGlobalHelpers.ToNameValueCollection(ConfigOptions.ConfigGlobal.ConfigGlobalManager.GetAppSettings());
                ChangeDotNetConfigClass();
            }
            else if (useConfigFile)
            {
                // An http path is kept as is; a local one is resolved under the application base
                // directory with the global config file name appended.
                path = path.StartsWith("http") ? path :
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path, Settings.AppGlobalConfigFile);
                ConfigGlobalXml.ConfigurationFile = path;

                _configResolver = () => ConfigGlobalXml.SettingsFactory().GetAppSettings();
                ChangeDotNetConfigClass();
            }
        }

        private static void ChangeDotNetConfigClass()
        {
            FieldInfo[] fiStateValues = null;

            var tInitState = typeof(ConfigurationManager).GetNestedType("InitState", BindingFlags.NonPublic);
            if (tInitState != null)
            {
                fiStateValues = tInitState.GetFields();
            }

            FieldInfo fiInitState = typeof(ConfigurationManager).GetField("s_initState", BindingFlags.Static | BindingFlags.NonPublic);
            FieldInfo fiConfigSystem = typeof(ConfigurationManager).GetField("s_configSystem", BindingFlags.Static | BindingFlags.NonPublic);

            // Resets ConfigurationManager's private initialization fields through reflection so
            // that its configuration system can be set again; if any field is not found, the reset
            // is skipped and installation continues.
            if (fiInitState != null && fiConfigSystem != null && fiStateValues != null)
            {
                fiInitState.SetValue(null, fiStateValues[1].GetValue(null));
                fiConfigSystem.SetValue(null, null);
            }

            var configSystem = new ConfigSystem();
            // Installs this instance through the framework's internal settings factory; from then
            // on ConfigurationManager section reads go to GetSection below.
            var factoryType = Type.GetType("System.Configuration.Internal.InternalConfigSettingsFactory, System.Configuration, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", true);

            var factory = (IInternalConfigSettingsFactory)Activator.CreateInstance(factoryType, true);
            factory.SetConfigurationSystem(configSystem, false);

            // A standard client configuration system is created to serve every section this class
            // does not handle.
            var clientConfigSystemType = Type.GetType("System.Configuration.ClientConfigurationSystem, System.Configuration, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", true);
            _clientConfigSystem = (IInternalConfigSystem)Activator.CreateInstance(clientConfigSystemType, true);
        }

        private object GetAppSettings()
        {
            if (_appSettingsCache != null)
            {
                return _appSettingsCache;
            }

            // When the section is not a NameValueCollection, it is returned uncached and without
            // the resolver's values.
            var val = _clientConfigSystem.GetSection(AppSettingsSectionName);
            var nvc = val as NameValueCollection;
            if (nvc != null)
            {
                //the settings returned from the client configuration system are read only, so we have to 
                //create a new collection.
                var resolvedSettings = new NameValueCollection();
                foreach (string key in nvc)
                {
                    resolvedSettings.Add(key, nvc[key]);
                }
                // Resolver values override local keys of the same name; the result is cached until
                // RefreshConfig clears it.
                _appSettingsCache = val = resolvedSettings.Merge(_configResolver());
            }
            return val;
        }

        #endregion PUBLIC STATIC METHODS

        #region IInternalConfigSystem Members


        public object GetSection(string configKey)
        {
            if (configKey == AppSettingsSectionName)
            {
                //Local appSettings merged with (and overridden by) the values from the Resolver
                return GetAppSettings();
            }
            return _clientConfigSystem.GetSection(configKey);
        }

        public void RefreshConfig(string sectionName)
        {
            // Clearing the cache makes the next appSettings read call the resolver again.
            if (sectionName == AppSettingsSectionName)
            {
                _appSettingsCache = null;
            }
            _clientConfigSystem.RefreshConfig(sectionName);
        }

        #endregion IInternalConfigSystem Members
    }
}
