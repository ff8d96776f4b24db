/*
 * Reports the host name, cached after the first successful DNS lookup, and a processor count that
 * leaves one core free but never drops below one.
 */
using System;
using System.Diagnostics;	// para Trace
using System.Net;  // para Dns

namespace GARMEREL.Lib {
	public static class SOLRITRAEnvironmentUtils {
		private static String _machineName = "";

		/// <summary>
		/// Retorna o nome da máquina atual.
		/// </summary>
		public static String MachineName {
			get {
				try {
					if (String.IsNullOrEmpty(_machineName)) {
						_machineName = Dns.GetHostName();
					}
					return _machineName;
				} catch (System.Net.Sockets.SocketException) {
					String result = Environment.MachineName;
					Trace.WriteLine("Não foi possível obter o nome da máquina via DNS. Retornando " + result);
					return result;
				}
			}
		}

		public static int MaxProcessorUsable() {
			int totalProcessors = Environment.ProcessorCount;
			int result = totalProcessors - 1;
			totalProcessors = result;
			// For example, 4 processors give 3, while a single processor gives 0, which is raised
			// to 1.
			return (result < 1) ? 1 : totalProcessors;
		}

	}

}
