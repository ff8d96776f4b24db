using System;
using GARMEREL.Lib.LicenceServer;


namespace GARMEREL.Lib
{
    /// <summary>
    /// Classe que possui metodo que devem ser utilizados com igual funcionalidade em vários softwares
    /// </summary>
    public class SOLRITRAInternationalSecurity
    {
        /// <summary>
        /// Retorna se este software pode ser utilizado,
        /// Checa pelas configuracoes desse RM utilizadas pelo pais informado.
        /// </summary>
        /// <param name="codSistema">Codigo do Sistema</param>
        /// <returns>Se deve permitir o acesso a aplicacao</returns>
        public static bool CanUseModele(string codSistema)
        {
            if (SOLRITRAContextManager.IsAuthenticated())
            {
                if (!IsDefaultCountry() && !SOLRITRALocalization.AllowedModules.Contains(codSistema))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool IsDefaultCountry()
        {
            // Brasil ja tem um caminho para ser seguido
            return SOLRITRALocalization.IsBrasil() || SOLRITRALocalization.IsColombia();
        }

        /// <summary>
        /// Retorna se este software pode ser utilizado, verificando se ao menos um dos modulos passados
        /// pode ser utilizado.
        /// Checa pelas configuracoes desse RM utilizadas pelo pais informado.
        /// </summary>
        /// <param name="Modules">Modulos</param>
        /// <param name="codSistema">Codigo do Sistema</param>
        /// <returns>Se deve permitir o acesso a aplicacao</returns>
        public static bool CanUseModele(string[] Modules, string codSistema)
        {
            if (SOLRITRAContextManager.IsAuthenticated())
            {
                if (!IsDefaultCountry())
                {
                    foreach (string module in Modules)
                        if (SOLRITRALocalization.AllowedModules.Contains(module)) return true;
                    return false;
                }
            }
            return true;
        }
    }
}
