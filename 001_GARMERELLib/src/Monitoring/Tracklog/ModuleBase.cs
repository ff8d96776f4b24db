namespace GARMEREL.Lib.Monitoring.Tracklog
{
    /// <summary>
    /// Base dos módulos de alvos de log (GARMEREL.Lib.TargetLog). Cada módulo agrupa as suas funcionalidades
    /// em classes aninhadas; cada classe aninhada obtém o seu grupo de alvos com <see cref="Storage{TModule}"/>
    /// e expõe um <see cref="Target"/> por funcionalidade (grupo[0], grupo[1]...).
    /// </summary>
    public abstract class ModuleBase
    {
        #region Alvos

        /// <summary>
        /// Retorna o grupo de alvos <paramref name="group"/> do módulo <typeparamref name="TModule"/>.
        /// </summary>
        /// <typeparam name="TModule">Módulo dono dos alvos.</typeparam>
        /// <param name="group">Número do grupo (funcionalidade) dentro do módulo.</param>
        protected static Target Storage<TModule>(uint group) where TModule : ModuleBase
        {
            return new Target(typeof(TModule), group);
        }

        #endregion
    }
}
