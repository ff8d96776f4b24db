/*
 * Settings model: AppSettings holds the port and root path for TGM and for the service provider.
 * Both ports are ushort, which limits them to 0–65535.
 */
namespace GARMEREL.Lib.Utils.TGM.Configuration
{
	public class TGMSettings
	{
		public AppSettings AppSettings { get; set; }
	}

	public class AppSettings
	{
		public ushort Port { get; set; }
		public string TGMRootPath { get; set; }
		public string ServiceProviderRootPath { get; set; }
		public ushort ServiceProviderPort { get; set; }
	}
}
