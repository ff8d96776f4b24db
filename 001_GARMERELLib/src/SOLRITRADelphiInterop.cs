using System;
using System.Text;
using System.Runtime.InteropServices;
using GARMEREL.Lib.Client;

namespace GARMEREL.Lib
{
	/// <summary>
	/// Interoperability .Net - Delphi
	/// </summary>
	public class SOLRITRADelphiInterop
	{
        private const uint WM_USER = 0x0400;
        private const uint WM_EXEC_DELPHI_METHOD = WM_USER + 0x457;
        public const int WM_LICENCE_SERVER_RENEW_VALIDATE = 1000;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(
                    IntPtr hWnd,      // handle to destination window 
                    uint Msg,         // message 
                    IntPtr wParam,    // first message parameter 
                    System.Text.StringBuilder lParam  // second message parameter 
        );

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        private static extern IntPtr GetParent(IntPtr hWnd);

		/// <summary>
		/// Executa um método proprietário em uma parrot.
		/// </summary>
		/// <param name="delphiID">ID do método.</param>
		/// <param name="parameters">Parâmetros.</param>
		/// <returns>Mensagem.</returns>
		public static int ExecDelphiMethod(int delphiID, string parameters)
		{
			//Parâmetros precisam ser alocadas em um área de memória tipo Heap
			StringBuilder strBuilder = new StringBuilder(parameters.Length);
			strBuilder.Append(parameters);

            //Obtém a Parrot para enviar a mensagem
            //quando estiver na SOLRITRAPrincipal, a mensagem deve ser postada na Parrot.
            IntPtr mdiHandle = GetParent(SOLRITRASession.mdiHandle);
            

			//Comunica com a Parrot
			int result = (int)SendMessage(mdiHandle, WM_EXEC_DELPHI_METHOD, new IntPtr(delphiID), strBuilder);

            LogDelphiCall($"Chamada .Net -> Delphi: Id={delphiID} Params={parameters}");
			return result;
		}

        public static bool InsideValrelin()
        {
            return System.IO.Directory.Exists(@"\\fileserver.example\InternalShare$");
        }
        
        /// <summary>
        /// Método para registro de mensagens de Log a fim de monitorar comunicações .Net -> Delphi.
        /// Utilizado no RM Lib e no cliente do WCFRPCRestParser.
        /// Habilita no AppSetting LogInteropCalls = True
        /// </summary>
        /// <param name="text">Mensagem a ser gravada</param>
        public static void LogDelphiCall(string text)
        {
            var configNameValue = System.Configuration.ConfigurationManager.AppSettings;
            if (configNameValue != null && 
                configNameValue.Count > 0 && !string.IsNullOrWhiteSpace(configNameValue["LogInteropCalls"]) && configNameValue["LogInteropCalls"].ToUpper() == "TRUE" && InsideValrelin())
            {
                using (System.IO.StreamWriter sw = System.IO.File.AppendText("RM.Lib.Interop.Log.txt"))
                {
                    sw.WriteLine(text);
                    sw.Flush();
                    sw.Close();
                }
            }
        }
    }
}
