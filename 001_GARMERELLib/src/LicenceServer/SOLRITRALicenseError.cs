namespace GARMEREL.Lib.LicenceServer
{
    [System.Serializable]
    public class SOLRITRALicenseError
    {
        #region Constructors

        public SOLRITRALicenseError(int errorCode, string message)
        {
            ErrorCode = errorCode;
            Message = message;
        }

        #endregion Constructors

        #region Properties

        public int ErrorCode { get; private set; }
        public string Message { get; private set; }

        #endregion Properties
    }
}
