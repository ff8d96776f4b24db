/*
 * Data carried for one license: identity, thread ids, credential, company, slot, routine, last
 * activity and an optional error, plus a subclass and a fixed set of connection-type values.
 */
using System;

namespace GARMEREL.Lib.LicenceServer
{
    [Serializable]
    public class SOLRITRALicenseInfo
    {
        public SOLRITRALicenseInfo()
        {
            // New licenses count as just active, so the renewal timer keeps them until they go
            // idle.
            LastActivity = DateTime.UtcNow;
        }

        public SOLRITRALicenseInfo(SOLRITRALicenseError error) : this()
        {
            // Error has a private setter, so only this constructor can set it, and HasError is
            // true only for objects built here.
            Error = error;
        }

        /// <summary>
        /// Shared instance with Id 1 and no Error, so HasError returns false.
        /// </summary>
        public static readonly SOLRITRALicenseInfo Empty = new() { Id = 1 };

        public byte[] Credential { get; set; }
        public int Id { get; set; }
        public int MDIThreadId { get; set; }
        public int ThreadId { get; set; }
        public string UniqueId { get; set; }
        public string User { get; set; }
        public string Routine { get; set; }
        public int Slot { get; set; }
        public int CodColigada { get; set; }
        public DateTime LastActivity { get; set; }
        public SOLRITRALicenseError Error { get; private set; }
        public string WarningForPendentLS000 { get; set; }

        public bool HasError()
        {
            return Error != null;
        }
        public string ClientIp { get; set; }
        public int ClientPort { get; set; }
        public SOLRITRALicenseConnectionType ConnectionType { get; set; }
        public SOLRITRAIgnorableLicenseInfo ToSendUsageLog { get; set; }
    }

    [Serializable]
    public class SOLRITRAIgnorableLicenseInfo : SOLRITRALicenseInfo
    {
        public SOLRITRAIgnorableLicenseInfo() : base() { }
    }

    [Serializable]
    public class SOLRITRALicenseConnectionType
    {
        /// <summary>
        /// The constructor is private, so outside code can use only these two values, holding '1'
        /// and '2'.
        /// </summary>
        public static readonly SOLRITRALicenseConnectionType REST = new('1');
        public static readonly SOLRITRALicenseConnectionType SOAP = new('2');

        char? _value;
        private SOLRITRALicenseConnectionType(char value)
        {
            _value = value;
        }

        /// <summary>
        /// A null connection type converts to a null char? instead of throwing.
        /// </summary>
        public static implicit operator char?(SOLRITRALicenseConnectionType connectionType)
        {
            return connectionType?._value;
        }
    }
}
