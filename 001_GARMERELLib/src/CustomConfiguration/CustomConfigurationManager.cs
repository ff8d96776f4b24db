/*
 * Static facade over the ConfigGlobalXml singleton; each call goes through SettingsFactory, so it
 * throws FileNotFoundException when no configuration file resolves, and otherwise reads, saves or
 * deletes section groups in that file.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Configuration;

namespace GARMEREL.Lib.CustomConfiguration
{
    public static class CustomConfigurationManager
    {
        public static XDocument GetAllGroups()
        {
            return ConfigGlobalXml.SettingsFactory().GetAllGroups();
        }

        public static ConfigurationSectionGroup GetGroup(string sectionGroup)
        {
            return ConfigGlobalXml.SettingsFactory().GetGroup(sectionGroup);
        }

        public static void SaveGroup(string appName, string domainName,string machineName, List<KeyValuePair<string,string>> appSettings,  List<KeyValuePair<string, string>> envionments)
        {
            ConfigGlobalXml.SettingsFactory().SaveGroup(appName, domainName, machineName, appSettings, envionments);
        }

        public static void DeleteGroup(List<string> pks)
        {
            ConfigGlobalXml.SettingsFactory().DeleteGroup(pks);
        }
    }
}
