using System.ServiceModel;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Interface base dos formulários expostos como serviço.
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSForm
    {
    }
}
