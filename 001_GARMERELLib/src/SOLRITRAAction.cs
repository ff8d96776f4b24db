using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Classe base das actions, criadas pelo broker a partir do seu identificador (<see cref="SOLRITRABroker.CreateAction"/>).
    /// </summary>
    public abstract class SOLRITRAAction
    {
        #region Propriedades

        /// <summary>
        /// Action que abriu esta, ou null.
        /// </summary>
        public SOLRITRAAction Parent { get; set; }

        /// <summary>
        /// Título da action, do seu <see cref="ActionInfoAttribute"/>.
        /// </summary>
        public virtual string Caption
        {
            get { return ActionInfoAttribute.GetInstanceAttribute(GetType())?.Caption; }
        }

        /// <summary>
        /// Código do sistema (módulo) da action, do seu <see cref="ActionInfoAttribute"/>.
        /// </summary>
        public virtual string Module
        {
            get { return ActionInfoAttribute.GetInstanceAttribute(GetType())?.Module; }
        }

        #endregion

        #region Execução

        /// <summary>
        /// Executa a action com os parâmetros informados.
        /// </summary>
        public void Execute(params object[] parameters)
        {
            DoExecute(parameters ?? new object[] { null });
        }

        /// <summary>
        /// Trabalho da action.
        /// </summary>
        protected abstract void DoExecute(object[] parameters);

        #endregion
    }
}
