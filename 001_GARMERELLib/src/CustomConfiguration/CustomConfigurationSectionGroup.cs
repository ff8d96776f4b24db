/*
 * Section group type that holds one appSettings section per named group in the shared
 * configuration file.
 */
using System.Collections;
using System.Configuration;

namespace GARMEREL.Lib.CustomConfiguration
{
    public class CustomConfigurationSectionGroup : ConfigurationSectionGroup
    {
        [ConfigurationProperty("appSettings")]
        public AppSettingsSection AppSettings
        {
            get
            {
                return (AppSettingsSection)this.Sections["appSettings"];
            }
            set
            {
                // Copies each key and value into a new section instead of adding the given one, so
                // the group does not share the caller's section.
                var cs = new AppSettingsSection();

                foreach (KeyValueConfigurationElement element in (IEnumerable)value.Settings)
                {
                    cs.Settings.Add(element.Key, element.Value);
                }

                this.Sections.Add("appSettings", cs);
            }
        }
    }
}
