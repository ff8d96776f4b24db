// Stand-in de VALRELIN.Licence.LSCloud.LocalizationInfo (cliente do License Server do fabricante):
// região (RegionInfo) de um país a partir do nome, para o país da empresa no LS002.
using System;
using System.Globalization;
using System.Linq;

namespace VALRELIN.Licence.LSCloud
{
    public class LocalizationInfo
    {
        public RegionInfo Region { get; private set; }

        /// <summary> Região do país de nome informado (em inglês, no idioma do sistema ou no próprio idioma); null se não houver. </summary>
        public static LocalizationInfo GetByContryName(string countryName)
        {
            if (string.IsNullOrWhiteSpace(countryName))
                return null;

            var name = countryName.Trim();
            var region = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .Select(c => { try { return new RegionInfo(c.Name); } catch (ArgumentException) { return null; } })
                .FirstOrDefault(r => r != null &&
                    (string.Equals(r.EnglishName, name, StringComparison.OrdinalIgnoreCase)
                     || string.Equals(r.DisplayName, name, StringComparison.OrdinalIgnoreCase)
                     || string.Equals(r.NativeName, name, StringComparison.OrdinalIgnoreCase)
                     || string.Equals(r.ThreeLetterISORegionName, name, StringComparison.OrdinalIgnoreCase)));

            return region == null ? null : new LocalizationInfo { Region = region };
        }
    }
}
