/*
 * Reports facts about the host operating system through static methods: a version category, build,
 * service pack, product name and type, culture, code page and uptime. GetOsVersion combines the
 * platform from Environment.OSVersion with the version string from a WMI query of
 * Win32_OperatingSystem, and GetOsDescriptionVersion turns the chosen member into text through
 * SOLRITRAEnum. Each other WMI method runs its own query against root\CIMV2 and reads only the
 * first returned object. No state is kept between calls, so each call queries again and the
 * methods can be called in any order.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Management;
using System.Text;

namespace GARMEREL.Lib
{

    /// <summary>
    /// Contains methods and properties to read Operating System info
    /// </summary>
    public class RMSOSInfo
    {
        /// <summary>
        /// Empty subclass that gives SOLRITRAEnum&lt;RMSOSType&gt; a type of its own; it adds no
        /// members.
        /// </summary>
        public class RMSOSTypeInfo: SOLRITRAEnum<RMSOSType> { }

        /// <summary>
        /// Operating System Type
        /// </summary>
        public enum RMSOSType
        {
            // Windows
            [SOLRITRAEnumItem("Unknown", typeof(String), "Não-Identificado")]
            Unknown,

            [SOLRITRAEnumItem("95", typeof(String), "Microsoft Windows 95")]
            Windows95,

            [SOLRITRAEnumItem("98", typeof(String), "Microsoft Windows 98")]
            Windows98,

            [SOLRITRAEnumItem("98SE", typeof(String), "Microsoft Windows 98 Second Edition")]
            Windows98SE,

            [SOLRITRAEnumItem("ME", typeof(String), "Microsoft Windows ME")]
            WindowsME,

            [SOLRITRAEnumItem("NT3", typeof(String), "Microsoft Windows NT 3.0")]
            WinNT3,

            [SOLRITRAEnumItem("NT4", typeof(String), "Microsoft Windows NT 4.0")]
            WinNT4,

            [SOLRITRAEnumItem("2000", typeof(String), "Microsoft Windows 2000")]
            Windows2000,

            [SOLRITRAEnumItem("XP", typeof(String), "Microsoft Windows XP")]
            WindowsXP,

            [SOLRITRAEnumItem("2003", typeof(String), "Microsoft Windows 2003")]
            Windows2003,

            [SOLRITRAEnumItem("Vista", typeof(String), "Microsoft Windows-Vista or Server 2008")]
            WindowsVista,

            [SOLRITRAEnumItem("7", typeof(String), "Microsoft Windows 7 or Server 2008 R2")]
            Windows7,

            [SOLRITRAEnumItem("8", typeof(String), "Microsoft Windows 8 or Server 2012")]
            Windows8,

            [SOLRITRAEnumItem("8.1", typeof(String), "Microsoft Windows 8.1 or Server 2012 R2")]
            Windows81,

            [SOLRITRAEnumItem("10", typeof(String), "Microsoft Windows 10")]
            Windows10,

            [SOLRITRAEnumItem("11", typeof(String), "Microsoft Windows 11")]
            Windows11,

            [SOLRITRAEnumItem("Unix", typeof(String), "Unix-OS")]
            Unix,

            [SOLRITRAEnumItem("CE", typeof(String), "Microsoft Windows-CE")]
            WindowsCE
        }

        [Localizable(false)]
        private const string MINUTES = "minutes";

        [Localizable(false)]
        private const string SECONDS = "seconds";


        /// <summary>
        /// Gets the major version of the Operating system!
        /// </summary>
        /// <returns>Major version of SOS</returns>
        public static RMSOSType GetOsVersion()
        {
            // The WMI query runs before the platform is checked, so it is made on every call,
            // although its result is only used in the Win32NT branch.
            Version winRegVer = GetOSVersionFromRegistry();
            OperatingSystem os = Environment.OSVersion;

            switch (os.Platform)
            {
                case PlatformID.Win32Windows:
                    #region Windows 95/98/ME

                    // The 9x family is told apart by minor version alone: 10 gives the 98 family,
                    // 90 gives ME, and any other minor gives 95.
                    switch (os.Version.Minor)
                    {
                        case 10:
                            return os.Version.Revision.ToString() == "2222A" ?
                              RMSOSType.Windows98SE : RMSOSType.Windows98;

                        case 90:
                            return RMSOSType.WindowsME;

                        default:
                            return RMSOSType.Windows95;
                    }

                #endregion

                case PlatformID.Win32NT:
                    #region Windows NT/2000/XP/2003/Vista/2008/2012/7/8/8.1/10

                    // For NT the version comes from WMI rather than from
                    // Environment.OSVersion.Version; e.g. "6.3.9600" has Major 6 and Minor 3 and
                    // gives Windows81.
                    switch (winRegVer.Major)
                    {
                        case 4:
                            return RMSOSType.WinNT4;

                        case 5:
                            // Minor 0 gives 2000, and any other 5.x minor gives XP.
                            return winRegVer.Minor == 0 ? RMSOSType.Windows2000
                                : RMSOSType.WindowsXP;

                        case 6:
                            switch (winRegVer.Minor)
                            {
                                case 1:
                                    return RMSOSType.Windows7;

                                case 2:
                                    return RMSOSType.Windows8;

                                case 3:
                                    return RMSOSType.Windows81;

                                default:
                                    // 6.0 and any 6.x minor above 3 fall to Vista.
                                    return RMSOSType.WindowsVista;
                            }
                        case 10:
                            // https://learn.microsoft.com/en-us/windows/release-health/windows11-release-information
                            // Pode usar o GetOSVersionFromRegistry que retorna vom a versão superior a Windows-10
                            // contudo não temos o controle fino para apresentar para o consultor as novas versões do Windows
                            // Notamos que o Build associado a versão do SO é maior que 22.000
                            return winRegVer.Build >= 22000 ? RMSOSType.Windows11 : RMSOSType.Windows10;

                        default:
                            // Any major other than 4, 5, 6 or 10 maps to WinNT3.
                            return RMSOSType.WinNT3;
                    }

                #endregion

                case PlatformID.Unix:
                    return RMSOSType.Unix;

                case PlatformID.WinCE:
                    return RMSOSType.WindowsCE;

                default:
                    // Any other platform, such as MacOSX or Xbox, is reported as Unknown.
                    return RMSOSType.Unknown;
            }
        }

        /// <summary>
        /// Gets the description of the Operating system version!
        /// </summary>
        /// <returns>Description of the SOS version</returns>
        public static string GetOsDescriptionVersion()
        {
            // Detects the version again on each call and returns the text that SOLRITRAEnum gives
            // for that member.
            return SOLRITRAEnum<RMSOSType>.Description(GetOsVersion());
        }

        /// <summary>
        /// Gets the build string of the Operating system!
        /// </summary>
        /// <returns>the build string of the Operating system</returns>
        public static string GetOsBuild()
        {
            Version winRegVer = GetOSVersionFromRegistry();
            // Returns only the third component of the WMI version; e.g. "10.0.19045" gives
            // "19045".
            return winRegVer.Build.ToString();
        }


        /// <summary>
        /// Gets the revision string of the Operating system!
        /// </summary>
        /// <returns>the revision string of the Operating system</returns>
        public static string GetOsServicePack()
        {
            return GetOSServicePackFromRegistry();
        }

        /// <summary>
        /// Gets the number of version from WMI
        /// </summary>
        /// <returns>Version</returns>
        static Version GetOSVersionFromRegistry()
        {
            // Reads the Version property of the first Win32_OperatingSystem object through WMI,
            // not from the registry, and parses it with System.Version; "10.0.22631" becomes Major
            // 10, Minor 0, Build 22631.
            var version =
                new ManagementObjectSearcher(@"root\CIMV2",
                    "SELECT Version FROM  Win32_OperatingSystem").Get().GetEnumerator();

            version.MoveNext();
            return new Version(version.Current.Properties["Version"].Value.ToString());
        }

        /// <summary>
        /// Gets the number of ServicePack from WMI
        /// </summary>
        /// <returns>string</returns>
        static string GetOSServicePackFromRegistry()
        {
            var version =
                new ManagementObjectSearcher(@"root\CIMV2",
                    "SELECT ServicePackMajorVersion, ServicePackMinorVersion FROM  Win32_OperatingSystem").Get().GetEnumerator();

            version.MoveNext();

            // Newlines are stripped from the major part and the minor part is trimmed before the
            // two are joined with a dot; e.g. major 1 and minor 0 give "1.0".
            string majorServicePackVersion =
                version.Current.Properties["ServicePackMajorVersion"].Value.ToString().Replace(Environment.NewLine, String.Empty);
            string minorServicePackVersion =
                version.Current.Properties["ServicePackMinorVersion"].Value.ToString().Trim();

            return majorServicePackVersion + "." + minorServicePackVersion;
        }

        /// <summary>
        /// Gets the product name of the Operating system
        /// </summary>
        /// <returns>string</returns>
        public static string GetOsProductName()
        {
            var productName =
                new ManagementObjectSearcher(@"root\CIMV2",
                    "SELECT Name FROM  Win32_OperatingSystem").Get().GetEnumerator();

            productName.MoveNext();

            var productNameResult = productName.Current.Properties["Name"].Value.ToString();


            // Only the text before the first '|' is kept, and a name without '|' is returned
            // unchanged.
            if (productNameResult.Contains("|"))
            {
                productNameResult = productNameResult.Split('|')[0];
            }


            return productNameResult;
        }

        public static string GetOsProductType()
        {
            var productType =
                new ManagementObjectSearcher(@"root\CIMV2",
                    "SELECT ProductType FROM  Win32_OperatingSystem").Get().GetEnumerator();

            productType.MoveNext();

            // ProductType 2 and 3 each get their own label, while 1 and any other value fall to
            // the workstation label.
            switch (SOLRITRAConvert.ToInt32(productType.Current.Properties["ProductType"].Value, 1))
            {
                case 2: return "Controlador-de-Domínio ";
                case 3: return "Servidor-Windows";
                default: return "Estação-de-Trabalho";
            }
        }

        /// <summary>
        /// Language and Charset Info
        /// </summary>
        public static string GetOsLanguage()
        {
            // English name of the current thread's culture, e.g. "Portuguese (Brazil)".
            return CultureInfo.CurrentCulture.EnglishName;
        }

        public static string GetOsCharset()
        {
            // Code page number of Encoding.Default, as a decimal string.
            return Encoding.Default.CodePage.ToString();
        }

        /// <summary>
        /// Get uptime to Os
        /// </summary>
        public static string GetOsUptime()
        {
            // TickCount is a signed int of milliseconds since start. Casting it to UInt32 before
            // widening turns the negative values it takes after wrapping into positive counts up
            // to about 49.7 days. Widening the int directly would give a huge ulong instead.
            ulong mSec = (UInt32)Environment.TickCount;
            return GetUpTime(mSec);
        }

        /// <summary>
        /// Formats a millisecond count supplied by the caller with the same rules as the
        /// parameterless overload.
        /// </summary>
        public static string GetOsUptime(ulong mSec)
        {
            return GetUpTime(mSec);
        }

        private static string GetUpTime(ulong mSec)
        {
            string Days = "";
            string Hours = "";
            string Minuts = "";
            string Seconds = "";

            // Each unit is found by integer division, and its whole milliseconds are subtracted
            // before the next unit; e.g. 90061000 gives 1 day, leaving 3661000, which gives 1
            // hour, leaving 61000, which gives 1 minute, leaving 1000, which gives 1 second.
            Days = (mSec / 1000 / 60 / 60 / 24).ToString();
            mSec = mSec - UInt64.Parse(Days) * 1000 * 60 * 60 * 24;

            Hours = (mSec / 1000 / 60 / 60).ToString();
            mSec = mSec - UInt64.Parse(Hours) * 1000 * 60 * 60;
            Minuts = (mSec / 1000 / 60).ToString();
            mSec = mSec - UInt64.Parse(Minuts) * 60 * 1000;
            Seconds = (mSec / 1000).ToString();

            // Zero units are left out, and each unit kept adds ", ". Trim followed by TrimEnd(',')
            // removes the final separator, so 90061000 yields "1 days, 1 hours, 1 minutes, 1
            // seconds" and 3600000 yields "1 hours". Remainders under a second are dropped, so 0
            // to 999 yield an empty string.
            return ((Days.Trim() != "0" ? Days + " days, " : "") +
                (Hours.Trim() != "0" ? Hours + " hours, " : "") +
                (Minuts.Trim() != "0" ? Minuts + " minutes, " : "") +
                (Seconds.Trim() != "0" ? Seconds + " seconds, " : ""))
                .Trim().TrimEnd(',');
        }
    }
}
