/*
 * Builds a CultureInfo for each country, caches it by country, currency and optional format name,
 * and installs it as the current thread's culture. The UI culture is pinned to the first culture
 * it is ever given. SetCulture builds or clones the culture, then passes it to
 * UpdateCurrentUICulture, which may overwrite its short date pattern from a localization language
 * read through a 30-minute cache. The remaining helpers read the thread's current culture to
 * return date patterns padded to two-digit day and month and a four-digit year, input masks, a
 * fixed time format and the currency symbol.
 */
using System;
namespace GARMEREL.Lib
{
    /// <summary>
    /// Configura CultureInfo
    /// </summary>
    public static class SOLRITRACulture
    {
        /// <summary>
        /// Fixa configurações aso parâmetros enviados.
        /// </summary>
        public static void SetCulture(string pais, string moeda)
        {
            // Passes a null format name, so the cache key ends with a trailing hyphen and the
            // country's default formats are kept.
            SetCulture(pais, moeda, null);
           
        }

        /// <summary>
        /// Fixa configurações aso parâmetros enviados.
        /// </summary>
        public static void SetCulture(string pais, string moeda, string nameFormat)
        {
            System.Globalization.CultureInfo culture = null;

            // String.Join turns a null element into an empty string, so country "X", currency "Y"
            // and no format name give the key "X-Y-".
            string sCultureString = String.Join("-", pais, moeda,nameFormat);

            System.Globalization.CultureInfo cachedCulture = GARMEREL.Lib.Cache.CacheService.Default.Get<System.Globalization.CultureInfo>(sCultureString);
            // A cache hit is cloned so that later changes to the thread's culture do not reach the
            // cached entry; a miss leaves culture null and it is rebuilt below.
            if (cachedCulture != null) culture = cachedCulture.Clone() as System.Globalization.CultureInfo;

            if (culture == null)
            {               
                // Country codes are compared case-insensitively; Portugal and Angola share pt-PT,
                // and any code that matches no branch falls back to pt-BR.
                if (string.Compare(pais, SOLRITRALocalization.LocaleIdPortugal, true) == 0 || string.Compare(pais, SOLRITRALocalization.LocaleIdAngola, true) == 0)
                {
                    culture = new System.Globalization.CultureInfo("pt-PT");
                    culture.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
                    culture.DateTimeFormat.DateSeparator = "/";
                }
                else if (string.Compare(pais, SOLRITRALocalization.LocaleIdEUA, true) == 0)
                {
                    culture = new System.Globalization.CultureInfo("en");
                    culture.DateTimeFormat.ShortDatePattern = "MM/dd/yyyy";
                    culture.DateTimeFormat.DateSeparator = "/";
                }
                else if (string.Compare(pais, SOLRITRALocalization.LocaleIdEngland, true) == 0)
                {
                    culture = new System.Globalization.CultureInfo("en-GB");
                    culture.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
                    culture.DateTimeFormat.DateSeparator = "/";
                }
                else if (string.Compare(pais, SOLRITRALocalization.LocaleIdMexico, true) == 0)
                {
                    culture = new System.Globalization.CultureInfo("es-MX");
                    culture.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
                    culture.DateTimeFormat.DateSeparator = "/";
                }
                else
                {
                    culture = new System.Globalization.CultureInfo("pt-BR");
                    culture.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
                    culture.DateTimeFormat.DateSeparator = "/";
                }


                // A format name replaces the date and number formats entirely, discarding the
                // pattern and separator set above; an unknown name makes the CultureInfo
                // constructor throw before anything is cached.
                if (!String.IsNullOrEmpty(nameFormat))
                 {
                    System.Globalization.CultureInfo nameFormatCultureInfo = new System.Globalization.CultureInfo(nameFormat);
                    culture.DateTimeFormat = nameFormatCultureInfo.DateTimeFormat;
                    culture.NumberFormat = nameFormatCultureInfo.NumberFormat;
                 }

                // passando o simbolo da moeda
                culture.NumberFormat.CurrencySymbol = moeda;
                // fixa o sinal negativo
                culture.NumberFormat.NegativeSign = "-";

                // salva cache
                GARMEREL.Lib.Cache.CacheService.Default.Put(sCultureString, culture);
            }
            
            // The UI culture is updated first because that call may rewrite this culture's short
            // date pattern and separator before it becomes the thread's CurrentCulture.
            UpdateCurrentUICulture(culture);
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;


        }

        /// <summary>
        /// Configura a tradução dos objetos graficos
        /// </summary>
        public static void UpdateCurrentUICulture()
        {
            UpdateCurrentUICulture(null);
        }
        /// <summary>
        /// Configura a tradução dos objetos graficos
        /// </summary>
        public static void UpdateCurrentUICulture(System.Globalization.CultureInfo culture)
        {
            // Reads the localization language through the 30-minute cache, which may call the
            // localization server on a miss.
            UpdateCurrentUICulture(culture, InternalGetLocalizationLanguage());
        }

        /// <summary>
        /// Configura a tradução dos objetos graficos
        /// </summary>
        public static void UpdateCurrentUICulture(System.Globalization.CultureInfo culture, string locLan)
        {
                    System.Globalization.CultureInfo cultureInfo;

            // se localizationLanguage estiver vazio, vai assumir o formato de data e hora e seus separadors
            // de acordo com as configurações de LCID do Locale ID
            if (String.IsNullOrEmpty(locLan))
            { 
                // verifica se existe a cultura, isso é alimentado pelo método SetCulture
                // se não, assume a tela
                if (culture == null)
                    culture = System.Threading.Thread.CurrentThread.CurrentCulture;
                    // Runs whether or not culture was null, despite its indentation.
                    InternalUpdateCurrentUICulture(culture);
            }
            else
            {
                // With a language set, the given culture keeps its numbers and currency but takes
                // the language's date separator and its short date pattern padded to dd, MM and
                // yyyy. The UI culture comes from the language itself.
                cultureInfo = new System.Globalization.CultureInfo(locLan);
                
                // verifica se existe a cultura, isso é alimentado pelo método SetCulture
                // se não, assume a tela
                if (culture != null)
                {
                // passa a aceitar que a tela, use as configurações de data
                culture.DateTimeFormat.ShortDatePattern = SOLRITRACulture.GetSysDateFormatFromCulture(cultureInfo);
                culture.DateTimeFormat.DateSeparator = cultureInfo.DateTimeFormat.DateSeparator;
                   }

                InternalUpdateCurrentUICulture(cultureInfo);
                
            }
        }

        /// <summary>
        /// Método interno
        /// </summary>
        public static void InternalUpdateCurrentUICulture(System.Globalization.CultureInfo cultureInfo)
        {
            // The first non-null culture passed in is kept in a static field shared by all
            // threads, so every later call sets CurrentUICulture to that same culture and ignores
            // its argument.
            if (_controlPanelCulture == null)
            {
                _controlPanelCulture = cultureInfo;
            }
                System.Threading.Thread.CurrentThread.CurrentUICulture = _controlPanelCulture;
        }


        public static string GetSysDateSeparator()
        {
            return System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.DateSeparator;
        }

        public static string GetSysTimeSeparator()
        {
            return System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.TimeSeparator;
        }

        public static string GetSysDateFormat()
        {
            return SOLRITRACulture.GetSysDateFormatFromCulture(System.Threading.Thread.CurrentThread.CurrentCulture);
        }

        public static string GetSysDateFormatFromCulture(System.Globalization.CultureInfo culture)
        {
            // Pads single-letter date fields in place: a lone d or M becomes two letters and a run
            // of one to three y becomes yyyy, while longer runs are left alone. Example "d/M/yy":
            // i=0 gives "dd/M/yy", i=3 gives "dd/MM/yy", and at i=6 the next character is y and
            // i+1 is the last index, so "yy" is inserted, giving "dd/MM/yyyy".
            System.Text.StringBuilder retirng = new System.Text.StringBuilder(culture.DateTimeFormat.ShortDatePattern);

            for (int i = 0; i < retirng.Length; i++)
            {
                // After an insert, the next index lands on a letter whose predecessor now matches,
                // so each field is padded only once.
                if ((retirng[i] == 'd')&&(i <= 0 || !(retirng[i - 1] == 'd'))&&(i >= retirng.Length - 1 || (i < retirng.Length - 1 && !(retirng[i + 1] == 'd'))))
                   retirng.Insert(i, 'd');

                if ((retirng[i] == 'M') && (i <= 0 || !(retirng[i - 1] == 'M')) && (i >= retirng.Length - 1 || (i < retirng.Length - 1 && !(retirng[i + 1] == 'M'))))
                    retirng.Insert(i, 'M');

                // The else-if branches belong to the next-character test: they measure a run of
                // two or three y starting at i and insert just enough letters to reach four.
                if(retirng[i] == 'y')
                if(i <= 0 || !(retirng[i-1] == 'y'))
				   if(i >= retirng.Length-1 || (i < retirng.Length - 1 && !(retirng[i+1] == 'y')))
					   retirng.Insert(i, "yyy");
				   else if(i+1 >= retirng.Length-1 || (i+1 < retirng.Length - 1 && !(retirng[i+2] == 'y')))
					   retirng.Insert(i, "yy");
				   else if(i+2 >= retirng.Length-1 || (i+2 < retirng.Length - 1 && !(retirng[i+3] == 'y')))
					   retirng.Insert(i, 'y');
            }

            return retirng.ToString();
        }

        public static string GetSysDateMask()
        {
            System.Text.StringBuilder retorno = new System.Text.StringBuilder(SOLRITRACulture.GetSysDateFormat());
            int num = 0;
            for (int i = 0; i < retorno.Length; i++)
            {
                // Every character other than the separator becomes a digit placeholder, the first
                // two as 0 and the rest as 9, so "dd/MM/yyyy" with "/" gives "00/99/9999".
                if (String.Compare(retorno[i].ToString(), SOLRITRACulture.GetSysDateSeparator(), false) != 0)
                {
                    num++;
                    retorno[i] = (num > 2 ? '9' : '0');
                }
            }

            return retorno.ToString();
        }

        public static string GetSysTimeFormat()
        {
            // Fixed 24-hour format, independent of the current culture; GetSysTimeMask mirrors it.
            return "HH:mm";
        }

        public static string GetSysTimeMask()
        {
            return "00:00";
        }

        public static string GetSysDateTimeFormat()
        {
            return SOLRITRACulture.GetSysDateFormat() + ' ' + SOLRITRACulture.GetSysTimeFormat();
        }

        public static string GetSysDateTimeMask()
        {
            return SOLRITRACulture.GetSysDateMask() + ' ' + SOLRITRACulture.GetSysTimeMask();
        }

        public static string GetSysCurrencySymbol()
        {
            return System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;
        }

        public static string GetLocalizationLanguage()
        {
            // The broker's configured language takes priority; when it is empty, the current
            // thread culture's name is used instead.
            string retorno = GARMEREL.Lib.SOLRITRABroker.Params.LocalizationLanguage;

            if (String.IsNullOrEmpty(retorno))
                retorno = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
            
            return retorno;
        }

        /// <summary>
        /// interno utilizando cache de 30 minutos
        /// </summary>
        private static GARMEREL.Lib.Cache.IRMSCacheService _locLanCache = GARMEREL.Lib.Cache.CacheService.CreateTimedCache(typeof(string), "LOCALIZATIONLANGUAGECACHE", TimeSpan.FromMinutes(30), false);

        /// <summary>
        /// Método interno
        /// </summary>
        private static string InternalGetLocalizationLanguage()
        {
           // Entries expire after 30 minutes. An empty or missing value counts as a miss, so an
           // empty result is fetched again on every call.
           string locLan = _locLanCache.Get<string>("loclancache");

           if (String.IsNullOrEmpty(locLan))
           {
               // On the client side the value comes from the localization server through a
               // broker-created proxy that the using block disposes; on the server side it is read
               // directly.
               if (!SOLRITRABroker.InServerSide())
               {
                   using (IRMSLocalization iSOLRITRALocalization = GARMEREL.Lib.SOLRITRABroker.CreateServer<IRMSLocalization>("SOLRITRALocalizationServer"))
                   {
                       locLan = iSOLRITRALocalization.GetLocalizationLanguage();
                   }
               }
               else
                   locLan = GetLocalizationLanguage();

                _locLanCache.Put<string>("loclancache", locLan);
            }

            return locLan;
        }

        /// <summary>
        /// Set once by InternalUpdateCurrentUICulture and never cleared in this class.
        /// </summary>
        private static System.Globalization.CultureInfo _controlPanelCulture = null;
    }
}
