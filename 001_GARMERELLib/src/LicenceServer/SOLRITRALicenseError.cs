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

        #region Codes

        /// <summary> Códigos de erro do License Server tratados pelo servidor de licenças. </summary>
        public enum Error
        {
            /// <summary> O módulo do slot pedido não está contratado. </summary>
            ModuleNotCharged = -4,
            /// <summary> As informações do programa divergem das da licença. </summary>
            InformationMismatchProgramVsLicense = -19
        }

        #endregion Codes
    }
}
