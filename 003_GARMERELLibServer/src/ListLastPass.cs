/*
 * Holds one stored user, password and date entry, and parses the date text into a DateTime on
 * demand.
 */
using Newtonsoft.Json;
using System;

namespace GARMEREL.Lib.Server
{
    public class ListLastPass
    {

        public string user { get; set; }
        public string pass { get; set; }
        public string date { get; set; }

        /// <summary>
        /// Excluded from JSON, so only user, pass and date are serialized.
        /// </summary>
        [JsonIgnore]
        public DateTime dateTime
        {
            get
            {
                // The TryParse result is ignored, so a null or unparsable date yields
                // DateTime.MinValue.
                DateTime.TryParse(date, out DateTime dateGet);
                return dateGet;
            }
        }
    }
}
