namespace GARMEREL.Lib.Utils.TGM.Configuration
{
	public class ServerConfiguration
	{
		public int Listen { get; set; }
		public string Proxy_Pass { get; set; }

		public int? Proxy_Connect_Timeout
		{//По умолчанию 60 секунды. Но мы устанавливаем 3 секунды
			get
			{
				return _proxyConnectTimeOut;
			}
			set
			{
				//7.2. Не устанавливаем пустые и отрицательные значения
				if (value != null && value > 0)
				{
					_proxyConnectTimeOut = value;
				}
			}
		}

		public int? Proxy_Timeout
		{//По умолчанию 10 минут. Но мы устанавливаем 20 секунд.
			get
			{
				return _proxyTimeOut;
			}
			set
			{
				//7.2. Не устанавливаем пустые и отрицательные значения
				if (value != null && value >0)
				{
					_proxyTimeOut = value;
				}
			}
		}

		//По умолчанию 60 секунды. Но мы устанавливаем 3 секунды
		protected int? _proxyConnectTimeOut = 3;
		protected int? _proxyTimeOut = 3;

		[Newtonsoft.Json.JsonConstructor]
		public ServerConfiguration(int listen, string proxy_Pass, int? proxy_Connect_Timeout)
		{
			Listen = listen;
			Proxy_Pass = proxy_Pass;
			Proxy_Connect_Timeout  = proxy_Connect_Timeout;
			Proxy_Timeout = 20;
		}

		public ServerConfiguration(int listen, string proxy_Pass, int? proxy_Connect_Timeout, int? _proxyTimeOut)
		{
			Listen = listen;
			Proxy_Pass = proxy_Pass;
			Proxy_Connect_Timeout = proxy_Connect_Timeout;
			Proxy_Timeout = _proxyTimeOut;
		}
	}
}
