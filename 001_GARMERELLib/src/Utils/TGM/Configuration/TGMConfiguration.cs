/*
 * Plain data model nested as ProxyConfiguration, then TGMConfiguration, then one TGMInfo per
 * environment, then ServiceInfo. Each service lists its proxies and its linked services. Every
 * list is created on construction, so an empty object can be filled with Add right away.
 */
using System;
using System.Collections.Generic;

namespace GARMEREL.Lib.Utils.TGM.Configuration
{
	public class ProxyConfiguration
	{
		public TGMConfiguration TGMConfiguration = new TGMConfiguration();
		public ProxyConfiguration()
		{

		}
	}

	public class TGMConfiguration
	{
		public List<TGMInfo> TGMInfoList = new List<TGMInfo>();
		public TGMConfiguration()
		{

		}


	}

	public class TGMInfo
	{
		public string Environment;
		public List<ServiceInfo> ServiceInfoList = new List<ServiceInfo>();
		public TGMInfo()
		{
		}

		/// <summary>
		/// Assigning the list here replaces the list already created by the field initializer with
		/// another empty list.
		/// </summary>
		public TGMInfo(string environment)
		{
			Environment = environment;
			this.ServiceInfoList = new List<ServiceInfo>();
		}

		/// <summary>
		/// Convenience constructor that starts the environment with a single service.
		/// </summary>
		public TGMInfo(string environment, ServiceInfo serviceInfo)
		{
			Environment = environment;
			this.ServiceInfoList = new List<ServiceInfo>();
			this.ServiceInfoList.Add(serviceInfo);
		}
	}

	public class ServiceInfo
	{
		public string ServiceName;
		public List<ProxyInfo> ProxyList = new List<ProxyInfo>();
		public List<LinkInfo> LinkInfoList = new List<LinkInfo>();
		public string MachineName;
		public string HealthCheck;
		public string Description;

		public ServiceInfo()
		{
		}

	}

	public class ProxyInfo
	{
		public string SubscribeTo;
		public string Endpoint;
		public string Description;

		public ProxyInfo()
		{
		}
	}

	public class LinkInfo
	{
		/// <summary>
		/// A link refers to another service only by its name.
		/// </summary>
		public string ServiceName;

		public LinkInfo()
		{
		}
	}

}
