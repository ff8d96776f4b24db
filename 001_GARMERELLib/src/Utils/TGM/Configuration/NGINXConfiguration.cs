/*
 * Object model for an NGINX-style configuration: a root holds an events section and a stream
 * section, and the stream section lists servers and upstream groups of servers. Every list is
 * created during construction, so callers can add items without null checks. Events keeps its 1024
 * default when null or a negative value is assigned. UpStreamList and
 * UpStreamServerListConfiguration group servers under a group name but are not reachable from the
 * root object.
 */
using System.Collections.Generic;

namespace GARMEREL.Lib.Utils.TGM.Configuration
{
	public class NGINXConfiguration
	{
		public Events Events = new Events();
		public StreamConfiguration Stream = new StreamConfiguration();
		public NGINXConfiguration()
		{

		}

	}

	public class Events
	{
		/// <summary>
		/// The setter silently ignores null and negative values. Zero is accepted, because the
		/// check is &gt; -1.
		/// </summary>
		public int? Worker_Connections
		{//Количество соединений
			get
			{
				return _worker_Connections;
			}
			set
			{
				//7.4 Не устанавливаем пустые и отрицательные значения
				if (value != null && value >-1)
				{
					_worker_Connections = value;
				}
			}
		}

		//По умолчанию 512. Но мы устанвливаем 1024.
		protected int? _worker_Connections = 1024;

		public Events()
		{

		}
	}

	public class StreamConfiguration
	{
		public List<ServerConfiguration> ServerList = new List<ServerConfiguration>();
		public List<UpStreamConfiguration> UpStreamList = new List<UpStreamConfiguration>();
	}

	public class UpStreamConfiguration
	{
		public string GroupName { get; set; }
		public List<UpStreamServerConfiguration> UpStreamServerList = new List<UpStreamServerConfiguration>();
	}

	public class UpStreamList
	{
		public List<UpStreamServerListConfiguration> upStreamList { get; set; }
	
		public UpStreamList()
		{
			upStreamList = new List<UpStreamServerListConfiguration>(); 
		}
	}

	public class UpStreamServerListConfiguration
	{
		/// <summary>
		/// The list starts with exactly the one server passed in.
		/// </summary>
		public UpStreamServerListConfiguration(UpStreamServerConfiguration upStreamServer, string groupName)
		{
			this.upStreamServerList = new List<UpStreamServerConfiguration>();
			this.upStreamServerList.Add(upStreamServer);
			GroupName = groupName;
		}

		public List<UpStreamServerConfiguration> upStreamServerList { get; set; }
		public string GroupName { get; set; }
	}

	public class UpStreamServerConfiguration
	{

		/// <summary>
		/// The values are stored as given, with no range checks, unlike Events.
		/// </summary>
		public UpStreamServerConfiguration(string serverName, int port, int max_Fails, int fail_Timeout)
		{
			ServerName = serverName;
			Port = port;
			Max_Fails = max_Fails;
			Fail_Timeout = fail_Timeout;
		}

		public string ServerName { get; set; }
		public int Port { get; set; }
		public int Max_Fails { get; set; }
		public int Fail_Timeout { get; set; }
	}
}
