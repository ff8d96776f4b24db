using System;

namespace GARMEREL.Lib.Server.ChangePassword
{
    /// <summary>
    /// Cria os serviços da troca de senha (complexidade e histórico).
    /// </summary>
    public static class SOLRITRAChangePasswordFactory
    {
        /// <summary>
        /// Cria o serviço <typeparamref name="T"/> para a troca de senha descrita em <paramref name="changePassParams"/>.
        /// </summary>
        public static T Create<T>(ChangePassParams changePassParams) where T : class
        {
            if (changePassParams == null) throw new ArgumentNullException(nameof(changePassParams));

            if (typeof(T) == typeof(IRMSComplexityPasswordService))
                return new SOLRITRAComplexityPasswordService(changePassParams) as T;

            if (typeof(T) == typeof(IRMSHistoryPasswordService))
                return new SOLRITRAHistoryPasswordService(changePassParams) as T;

            throw new ArgumentException(String.Format("Serviço de troca de senha não suportado: {0}", typeof(T).FullName));
        }
    }
}
