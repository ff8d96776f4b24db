using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Interface base dos módulos de regra de negócio, criados pelo broker e pelos servidores.
    /// </summary>
    public interface IRMSModule : IDisposable
    {
        /// <summary>
        /// Informa o acesso a banco (o IDbServices do servidor que cria o módulo).
        /// </summary>
        /// <param name="dbServices">Acesso a banco do chamador.</param>
        void SetDbServices(object dbServices);
    }
}
