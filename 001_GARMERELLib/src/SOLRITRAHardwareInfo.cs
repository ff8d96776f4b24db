/*
 * Gathers processor, memory and operating system details from WMI and exposes them through one
 * lazily created shared instance. The Instance getter calls LoadInfo on first use, which builds
 * the object and then runs three WMI queries in turn, each adding to or overwriting its
 * properties. An exception in any query is swallowed, so whatever that query had not yet set keeps
 * its default.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.Win32;
using System.Management;
namespace GARMEREL.Lib
{
    /// <summary>
    /// Clase que maneja la información del hardware de Servidor / Estación de trabajo
    /// </summary>
    [DataContract]
    public class SOLRITRAHardwareInfo
    {
        /// <summary>
        /// Instancia única de la clase
        /// </summary>
        private static SOLRITRAHardwareInfo _instance;
        public static SOLRITRAHardwareInfo Instance
        {
            get
            {
                // The first read triggers the WMI load; once _instance is set, later reads return
                // that same object.
                if (_instance == null)
                    LoadInfo();

                return _instance;
            }
        }

        /// <summary>
        /// Número de procesadores
        /// </summary>
        [DataMember]
        public int NumberOfProcessors { get; private set; }

        /// <summary>
        /// Número de núcleos
        /// </summary>
        [DataMember]
        public int NumberOfCores { get; private set; }

        /// <summary>
        /// Velocidad de procesador
        /// </summary>
        [DataMember]
        public int ClockSpeed { get; private set; }

        /// <summary>
        /// Modelo de procesador
        /// </summary>
        [DataMember]
        public string ProcessorModel { get; private set; }

        /// <summary>
        /// Cantidad de memoria total
        /// </summary>
        [DataMember]
        public int Memory { get; private set; }

        /// <summary>
        /// Descripción del sistema operativo
        /// </summary>
        [DataMember]
        public string OperationSystem { get; private set; }

        /// <summary>
        /// Lenguaje del sistema operativo
        /// </summary>
        [DataMember]
        public string OperationSystemLanguage { get; private set; }

        [DataMember]
        public Version OperationSystemVersion { get; private set; }

        /// <summary>
        /// Agente de usuario
        /// </summary>
        [DataMember]
        public string UserAgent { get; set; }


        private SOLRITRAHardwareInfo()
        {
            // Seeding a version of 0.0 keeps this property non-null even if the operating system
            // query fails or returns no rows.
            OperationSystemVersion = new Version("0.0");
        }

        /// <summary>
        /// Cargar información de sistema
        /// </summary>
        private static void LoadInfo()
        {
            // The instance is assigned before any query runs, so a failing query leaves a partly
            // filled object rather than null.
            _instance = new SOLRITRAHardwareInfo();

            // Información de procesador
            string query = "SELECT NUMBEROFLOGICALPROCESSORS, CURRENTCLOCKSPEED, NAME FROM WIN32_PROCESSOR";

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            {
                try
                {
                    ManagementObjectCollection processorsCollec = searcher.Get();

                    // WMI returns one row per processor, so the row count is the processor count.
                    _instance.NumberOfProcessors = processorsCollec.Count;

                    foreach (ManagementObject mo in processorsCollec)
                    {
                        // Logical processors are summed across rows: two processors reporting 8
                        // each give 16.
                        _instance.NumberOfCores += Convert.ToInt32(mo["NUMBEROFLOGICALPROCESSORS"]);
                        // Clock speeds are summed rather than averaged: two processors at 2400
                        // give 4800.
                        _instance.ClockSpeed += Convert.ToInt32(mo["CURRENTCLOCKSPEED"]);
                        // Only the name from the last row read is kept.
                        _instance.ProcessorModel = mo["NAME"].ToString();
                    }
                }
                catch { }
            }

            // Información de memoria RAM
            query = "SELECT CAPACITY FROM WIN32_PHYSICALMEMORY";

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            {
                try
                {
                    ManagementObjectCollection moc = searcher.Get();

                    foreach (ManagementObject mo in moc)
                    {
                        // Each module's byte capacity is divided by 1,048,576 to give megabytes,
                        // then summed: two modules of 8,589,934,592 bytes add 8192 each, for
                        // 16384.
                        _instance.Memory += Convert.ToInt32(Convert.ToUInt64(mo["CAPACITY"]) / (1024 * 1024));
                    }
                }
                catch { }
            }

            // Sistema operativo
            query = "SELECT CAPTION, MUILANGUAGES, VERSION FROM WIN32_OPERATINGSYSTEM";

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            {
                try
                {
                    ManagementObjectCollection moc = searcher.Get();

                    foreach (ManagementObject mo in moc)
                    {
                        _instance.OperationSystem = mo["CAPTION"].ToString();
                        // A string such as "10.0.19045" parses into major, minor and build; an
                        // unparsable one throws, leaving the caption set but no language.
                        _instance.OperationSystemVersion = new Version(mo["VERSION"].ToString());

                        // The string array's entries are appended, each with a trailing space, so
                        // "en-US" and "es-ES" become "en-US es-ES "; appending starts from null as
                        // an empty string.
                        string[] arrLangs = (string[])mo["MUILANGUAGES"];

                        foreach (string lang in arrLangs)
                        {
                            _instance.OperationSystemLanguage += (lang + " ");
                        }
                    }
                }
                catch { }
            }
        }
    }
}
