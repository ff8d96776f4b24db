/*
 * Implements INpsConfigurationRepository by reading NPS settings from the Snowden API singleton
 * and copying them into NpsConfiguration objects. Single lookups go by product line alone, or by
 * product line plus product name. Both return null when the API returns no configuration.
 * GetAllAsync fetches the configurations of one product line and can narrow them on whether the
 * product name is empty before mapping. The methods do not use the database despite deriving from
 * SOLRITRAServer.
 */
using GARMEREL.Lib.Configuration.ConfigGlobal;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.GParams;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARMEREL.Lib.Server.Properties;
using Totvs.Snowden.Dto.Nps;
using Totvs.Snowden.Dto.Nps.Resources;
using Totvs.Snowden.Nps;
using Totvs.Snowden.Utils;

namespace GARMEREL.Lib.Server.Nps
{
    [SOLRITRAServerInfo("")]
    public class NpsConfigurationRepository : SOLRITRAServer, INpsConfigurationRepository
    {
        public async Task<Totvs.Snowden.Nps.INpsConfiguration?> GetConfigurationAsync(string productLine)
        {
            // The string is cast explicitly to NpsId, and the result carries the caller's
            // productLine rather than a value from the API.
            var config = await Snowden.SnowdenApi.Instance.Nps.GetNpsConfiguration((NpsId)productLine);
            if (config == null) return null;
            
            return new NpsConfiguration
            {
                ProductLine = productLine,
                CustomContent = config.CustomContent,
                Interval = config.Interval,
                InbetweenInterval = config.InbetweenInterval
            };
        }

        public async Task<Totvs.Snowden.Nps.INpsConfiguration?> GetConfigurationAsync(string productLine, string productName)
        {
            // Both the product line and the product name form the key, so this matches a
            // product-specific configuration.
            var id = new NpsId {ProductLine = productLine, ProductName = productName};
            var config = await Snowden.SnowdenApi.Instance.Nps.GetNpsConfiguration(id);
            if (config == null) return null;

            return new NpsConfiguration
            {
                ProductLine = productLine,
                ProductName = productName,
                CustomContent = config.CustomContent,
                Interval = config.Interval,
                InbetweenInterval = config.InbetweenInterval
            };
        }

        public async Task<IEnumerable<Totvs.Snowden.Nps.INpsConfiguration>> GetAllAsync(NpsConfigurationQuery query)
        {
            var result = await Snowden.SnowdenApi.Instance.Nps.GetNpsConfigurationsAsync(query.ProductLineEqualsTo);
            
            // When the flag is null, no filtering is done. When it is true, only entries with a
            // null or empty ProductName are kept, and when it is false, only named ones are kept.
            if (query.ProductNameIsNullOrEmpty != null)
                result = result.Where(x => string.IsNullOrEmpty(x.ProductName) == query.ProductNameIsNullOrEmpty.Value).ToList();

            // Only these five fields are copied. All items are NpsConfiguration, so OfType acts as
            // a cast to the interface, and ToList builds the list eagerly.
            return result.Select(x => new NpsConfiguration
            {
                ProductName = x.ProductName,
                ProductLine = x.ProductLine,
                Interval = x.Interval,
                CustomContent = x.CustomContent,
                InbetweenInterval = x.InbetweenInterval
            }).OfType<Totvs.Snowden.Nps.INpsConfiguration>().ToList();
        }
    }
}
