/*
 * Lists the file repository connectors, and each one carries a display name in its Description
 * attribute.
 */
using System.ComponentModel;

namespace GARMEREL.Lib.Foundation.FileRepo
{
    public enum ConnectorsEnum
    {
        [Description("Google Drive")]
        GoogleDrive = 1,

        [Description("OneDrive For Business")]
        OneDriveForBusiness = 2
    }
}
