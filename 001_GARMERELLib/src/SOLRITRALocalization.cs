using System;
using System.Collections.ObjectModel;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Localizações (países) do sistema. A localização corrente é a do usuário do contexto
    /// (<see cref="CorporePrincipal.LocaleId"/>, que vem de GPARAMS.PAIS); sem usuário, Brasil.
    /// </summary>
    public static class SOLRITRALocalization
    {
        #region Localizações

        private const string LocaleIdBrasil = "BRA";
        private const string LocaleIdColombia = "COL";

        /// <summary>
        /// Portugal.
        /// </summary>
        public const string LocaleIdPortugal = "PTG";

        /// <summary>
        /// Angola (usa a cultura de Portugal).
        /// </summary>
        public const string LocaleIdAngola = "ANG";

        /// <summary>
        /// Estados Unidos.
        /// </summary>
        public const string LocaleIdEUA = "EUA";

        /// <summary>
        /// Inglaterra.
        /// </summary>
        public const string LocaleIdEngland = "ING";

        /// <summary>
        /// México.
        /// </summary>
        public const string LocaleIdMexico = "MEX";

        #endregion

        #region Módulos

        /// <summary>
        /// Módulos (códigos de sistema) liberados nas localizações que não são Brasil nem Colômbia:
        /// só o módulo global (G); os de negócio dependem da localização de cada produto.
        /// </summary>
        public static readonly ReadOnlyCollection<string> AllowedModules = new ReadOnlyCollection<string>(new[] { "G" });

        #endregion

        #region Métodos públicos estáticos

        /// <summary>
        /// Indica se a localização corrente é Brasil.
        /// </summary>
        public static bool IsBrasil()
        {
            return IsCurrentLocale(LocaleIdBrasil);
        }

        /// <summary>
        /// Indica se a localização corrente é Colômbia.
        /// </summary>
        public static bool IsColombia()
        {
            return IsCurrentLocale(LocaleIdColombia);
        }

        #endregion

        #region Métodos privados

        private static bool IsCurrentLocale(string localeId)
        {
            CorporePrincipal principal = SOLRITRAContextManager.Principal;
            string current = principal == null ? LocaleIdBrasil : principal.LocaleId;
            return string.Equals(current, localeId, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
