/*
 * Exposes a set of context values through pairs of methods: each public Get method only calls a
 * protected virtual Internal method and returns its result. The base class holds no state and
 * returns defaults: null for the Int32? values, an empty string for the String values and the
 * current local time for the date. A derived class supplies real values by overriding only the
 * Internal methods it needs.
 */
using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// IsReference = true makes the data contract serializer keep object identity, so a shared
    /// instance is written once and referenced elsewhere.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
    public class ContextSubscriber : ObjectItem
    {
        /// <summary>
        /// The public Get methods are not virtual; to change what one returns, override its
        /// Internal counterpart.
        /// </summary>
        public Int32? GetCodColigada()
        {
            return InternalCodColigada();
        }

        /// <summary>
        /// Null here means no value is available, so callers must handle it.
        /// </summary>
        protected virtual Int32? InternalCodColigada()
        {
            return  null;
        }

        public Int32? GetCodFilial()
        {
            return InternalCodFilial();
        }

        protected virtual Int32? InternalCodFilial()
        {
            return  null;
        }

        public String GetCodUsuario()
        {
            return InternalCodUsuario();
        }

        /// <summary>
        /// The base returns an empty string, not null, though an override may return either.
        /// </summary>
        protected virtual String InternalCodUsuario()
        {
            return  string.Empty;
        }

        public String GetCodSistema()
        {
            return InternalCodSistema();
        }

        protected virtual String InternalCodSistema()
        {
            return string.Empty;
        }

        public DateTime GetDataSistema()
        {
            return InternalDataSistema();
        }

        /// <summary>
        /// DateTime.Now is read on every call, so two calls can return different local times.
        /// </summary>
        protected virtual DateTime InternalDataSistema()
        {
            return DateTime.Now;
        }

        public Int32? GetIdPrj()
        {
            return InternalIdPrj();
        }

        protected virtual Int32? InternalIdPrj() 
        {
            return  null;
        }

        public Int32? GetTipoCurso ()
        {
            return InternalTipoCurso();
        }

        protected virtual Int32? InternalTipoCurso() 
        {
            return  null;
        }

        public Int32? GetCodUnidadeBib() 
        {
            return InternalCodUnidadeBib();
        }

        protected virtual Int32? InternalCodUnidadeBib() 
        {
            return null;
        }

        /// <summary>
        /// This getter forwards to InternalCodLocPrd, so overrides must target that name.
        /// </summary>
        public Int32? GetCodLocPrt() 
        {
            return InternalCodLocPrd();
        }

        protected virtual Int32? InternalCodLocPrd()
        {
            return null;
        }

        public String GetEduTipoUsr()
        {
            return InternalEduTipoUsr();
        }

        protected virtual String InternalEduTipoUsr() 
        {
            return string.Empty;
        }

        public String GetRhTipoUsr() 
        {
            return InternalRhTipoUsr();
        }

        protected virtual String InternalRhTipoUsr()
        {
            return string.Empty;
        }

        public String GetChapaFuncionario()
        {
            return InternalChapaFuncionario();
        }

        protected virtual String InternalChapaFuncionario()
        {
            return string.Empty;
        }

        public String GetCodigoExterno()
        {
            return InternalCodigoExterno();
        }

        protected virtual String InternalCodigoExterno()
        {
            return string.Empty;
        }

        public Int32? GetExercicioFiscal()
        {
            return InternalExercicioFiscal();
        }

        protected virtual Int32? InternalExercicioFiscal() 
        {
            return null;
        }
    }
}
