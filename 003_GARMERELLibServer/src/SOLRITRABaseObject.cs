using System;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Base dos objetos do servidor (SOLRITRAObject e, por ele, dos módulos): guarda o acesso a banco
    /// e o objeto de progresso que o servidor ou o objeto criador repassa.
    /// </summary>
    public abstract class SOLRITRABaseObject : IRMSBaseObject
    {
        #region Propriedades

        /// <summary>
        /// Acesso a banco recebido de quem criou o objeto. O objeto não é dono da conexão:
        /// quem a criou (o servidor) é quem a libera.
        /// </summary>
        public IDbServices DBS { get; set; }

        /// <summary>
        /// Progresso de execução recebido de quem criou o objeto.
        /// </summary>
        public IRMSExecProgress ExecProgress { get; set; }

        #endregion

        #region Métodos

        /// <summary>
        /// Informa o acesso a banco do chamador (IRMSModule.SetDbServices).
        /// </summary>
        /// <param name="dbServices">Um <see cref="IDbServices"/>, ou null para desligar o objeto do banco.</param>
        public virtual void SetDbServices(object dbServices)
        {
            if (dbServices != null && !(dbServices is IDbServices))
                throw new ArgumentException(string.Format("Esperado um IDbServices, recebido {0}.", dbServices.GetType().FullName), nameof(dbServices));

            DBS = (IDbServices)dbServices;
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Libera o objeto. O acesso a banco não é fechado (pertence a quem o informou);
        /// apenas as referências ao banco e ao progresso são soltas.
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Libera os recursos do objeto. As classes derivadas que guardam recursos próprios sobrescrevem e chamam a base.
        /// </summary>
        /// <param name="disposing">true quando chamado por <see cref="Dispose()"/>.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DBS = null;
                ExecProgress = null;
            }
        }

        #endregion
    }
}
