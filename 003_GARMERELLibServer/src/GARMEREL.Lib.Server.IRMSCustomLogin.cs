namespace GARMEREL.Lib.Server
{
	/// <summary>
	/// Interface básica para customização de login.
	/// </summary>	
    public interface IRMSCustomLogin : IRMSCustom
    {
        /// <summary>
        /// Evento antes de executar a rotina de atualização de senha.
        /// </summary>
        event UpdatePasswordCustomEventHandle UpdatePasswordPre;
        /// <summary>
        /// Evento após de executar a rotina de atualização de senha.
        /// </summary>
        event UpdatePasswordCustomEventHandle UpdatePasswordPost;
    }
    }
