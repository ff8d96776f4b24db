/*
 * Holds per-product NPS settings as a mutable struct, so assignment copies it. Both intervals are
 * nullable, which keeps an unset value distinct from zero.
 */
namespace GARMEREL.Lib.Server.Nps
{
    public struct NpsConfiguration : global::Totvs.Snowden.Nps.INpsConfiguration
    {
        /// <inheritdoc cref="global::Totvs.Snowden.Nps.NpsId.ProductLine"/>
        public string ProductLine { get; set; }
        /// <inheritdoc cref="global::Totvs.Snowden.Nps.NpsId.ProductName"/>
        public string ProductName { get; set; }

        /// <inheritdoc cref="global::Totvs.Snowden.Nps.NpsConfiguration.Interval"/>
        public int? Interval { get; set; }

        /// <inheritdoc cref="global::Totvs.Snowden.Nps.NpsConfiguration.InbetweenTimeInterval" />
        public int? InbetweenInterval { get; set; }

        /// <inheritdoc cref="global::Totvs.Snowden.Nps.NpsConfiguration.CustomContent"/>
        public string CustomContent { get; set; }
    }
}
