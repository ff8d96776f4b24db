namespace GARMEREL.Lib
{
    /// <summary>
    /// Remetente de um e-mail: de onde vêm o nome e o endereço de quem envia.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "http://www.valrelin.com/")]
    public enum SOLRITRAMailSender
    {
        #region Valores
        /// <summary> Sem remetente definido. </summary>
        [System.Runtime.Serialization.EnumMember] None = 0,
        /// <summary> O usuário (GUSUARIO.EMAIL). </summary>
        [System.Runtime.Serialization.EnumMember] User = 1,
        /// <summary> A coligada (parâmetros de e-mail da coligada). </summary>
        [System.Runtime.Serialization.EnumMember] Company = 2,
        /// <summary> O sistema (parâmetros globais de e-mail). </summary>
        [System.Runtime.Serialization.EnumMember] System = 3,
        /// <summary> Nome e endereço informados pelo chamador. </summary>
        [System.Runtime.Serialization.EnumMember] Custom = 4,
        /// <summary> A coligada global (coligada 0). </summary>
        [System.Runtime.Serialization.EnumMember] GlobalCompany = 5
        #endregion
    }
}
