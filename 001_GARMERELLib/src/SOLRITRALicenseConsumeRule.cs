/*
 * Decides which license slot a request consumes and which slot it reports, then obtains or
 * bypasses a license through delegates supplied by the caller. GetLicenseSlot derives both slots
 * from an optional attribute, a default and the numeric "x-valrelin-app" header. The caller copies
 * those slots into a SOLRITRAConsumeOrIgnoreLicenseArgs, which ConsumeOrIgnoreLicense reads to
 * pick a delegate, throw on server errors and stamp the reported slot onto the usage log.
 * SOLRITRAWebHttpHeadersUtils converts the two framework header collections into the dictionary
 * form these methods expect.
 */
using GARMEREL.Lib.LicenceServer;
using GARMEREL.Lib.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;


namespace GARMEREL.Lib
{
    public class SOLRITRALicenseConsumeRule
    {
        public bool HasHeaderXValrelinApp(IDictionary<string, string> headers)
        {
            // The key match is an exact, case-sensitive string comparison, so "X-Valrelin-App"
            // does not count, and a null dictionary yields false.
            return (headers != null && headers.Any(p => p.Key.Equals("x-valrelin-app")));
        }

        /// <summary>
        /// Returns the pair (slot to consume, slot to report). The attribute's Slot overrides
        /// defaultSlot for both, and a parseable header overrides only the second. With defaultSlot
        /// 5, no attribute and header "12", the result is (5, 12); with header "abc" it is (5, 5).
        /// </summary>
        public Tuple<int, int> GetLicenseSlot(SOLRITRALicenseAttribute attr, IDictionary<string, string> headers, int defaultSlot)
        {
            int slotConsume = defaultSlot;

            if (attr != null)
                slotConsume = attr.Slot;

            int slotSetConsume = slotConsume;

            if (HasHeaderXValrelinApp(headers))
            {
                string xValrelinAppVal = headers["x-valrelin-app"];
                if (xValrelinAppVal != null)
                {
                    // TryParse sets its out value to 0 on failure, so the consume slot is restored
                    // here.
                    if (!int.TryParse(xValrelinAppVal, out slotSetConsume))
                        slotSetConsume = slotConsume;
                }
            }

            return new Tuple<int, int>(slotConsume, slotSetConsume);
        }


        public SOLRITRALicenseInfo ConsumeOrIgnoreLicense(SOLRITRAConsumeOrIgnoreLicenseArgs args)
        {
            if (args == null)
                throw new System.Exception("Number of arguments doesnt match with the expected, or argument is null or argument is invalid!");

            if (args.IgnoreLicense)
            {
                return args.GetIgnorableLicenseFunction(args.Coligada, args.Usuario, args.SlotSetInfo, args.ActionName);
            }
            else
            {
                var licenseInfo = args.GetLicenseFunction(args.Coligada, args.Usuario, args.SlotConsumeLicense, args.ActionName);

                // Only negative error codes count as failures; a non-null Error with a code of
                // zero or above is returned unchanged.
                if (licenseInfo.Error != null && licenseInfo.Error.ErrorCode < 0 && args.RaiseExceptionIfLicenseConsumptionFails)
                {
                    throw new SOLRITRALicenseServerConnectionException(licenseInfo.Error.ErrorCode, string.Format(Resources.LSGetLicenseError, args.SlotConsumeLicense, licenseInfo.Error.ErrorCode, licenseInfo.Error.Message));
                }

                // The license is taken against the consume slot, but the usage log reports the
                // header's slot.
                if (args.HasXValrelinAppHeader)
                {
                    if (licenseInfo.ToSendUsageLog != null)
                        licenseInfo.ToSendUsageLog.Slot = args.SlotSetInfo;
                }

                return licenseInfo;
            }
        }
    }

    public class SOLRITRAConsumeOrIgnoreLicenseArgs
    {
        public delegate SOLRITRALicenseInfo GetIgnorableLicenseDelegate(int coligada, string usuario, int slot, string actionName);
        public delegate SOLRITRALicenseInfo GetLicenseDelegate(int coligada, string usuario, int slot, string actionName);

        public bool IgnoreLicense { get; set; }

        public bool HasAttribute { get; set; }

        public bool HasXValrelinAppHeader { get; set; }

        public bool HasXValrelinAppClaim { get; set; }

        public int Coligada { get; set; }

        public string Usuario { get; set; }

        public int SlotSetInfo { get; set; }

        public int SlotConsumeLicense { get; set; }

        public string ActionName { get; set; }

        /// <summary>
        /// Defaults to true, so a failed consumption throws unless the caller opts out.
        /// </summary>
        public bool RaiseExceptionIfLicenseConsumptionFails { get; set; } = true;

        public List<SOLRITRALicenceMetric> Metrics { get; set; }

        public GetLicenseDelegate GetLicenseFunction { get; set; }

        public GetIgnorableLicenseDelegate GetIgnorableLicenseFunction { get; set; }
    }

    public static class SOLRITRAWebHttpHeadersUtils
    {
        public static IDictionary<string, string> ConvertToDictionary(WebHeaderCollection headers)
        {
            // Returns null rather than an empty dictionary, which HasHeaderXValrelinApp treats as
            // having no header.
            if (headers == null || headers.Count < 1)
                return null;

            var oSavedHeaderKeyValue = headers.AllKeys.Select(p => new KeyValuePair<string, string>(p, headers[p])).ToDictionary(x => x.Key, y => y.Value);

            return oSavedHeaderKeyValue;
        }

        public static IDictionary<string, string> ConvertToDictionary(System.Net.Http.Headers.HttpRequestHeaders headers)
        {
            if (headers == null || !headers.Any())
                return null;

            // Only the first value of each header is kept.
            return headers.Select(p => new KeyValuePair<string, string>(p.Key, p.Value.First())).ToDictionary(x => x.Key, y => y.Value);
        }
    }
}
