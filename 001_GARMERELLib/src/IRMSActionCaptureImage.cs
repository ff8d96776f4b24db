/*
 * Extends IRMSAction with a settable Windows Forms PictureBox and a crop flag for capturing an
 * image.
 */
using System.ServiceModel;
using System.Windows.Forms;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public interface IRMSActionCaptureImage : IRMSAction
    {
        PictureBox PictureBox { [OperationContract] get; [OperationContract] set; }
        bool CropPicture { [OperationContract] get; [OperationContract] set; }
    }
}
