using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Indica, num serviço REST, o slot de licença que a chamada consome, ou que a chamada não consome licença
    /// (apenas registra o uso no slot informado).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class SOLRITRALicenseAttribute : Attribute
    {
        #region Propriedades
        /// <summary> Slot de licença consumido pela chamada. </summary>
        public int Slot { get; set; }

        /// <summary> A chamada não consome licença; só registra o uso (SetInfo). </summary>
        public bool IgnoreLicense { get; set; }
        #endregion
    }
}
