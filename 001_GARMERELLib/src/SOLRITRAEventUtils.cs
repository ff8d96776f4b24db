using System;
using System.Reflection;

namespace GARMEREL.Lib
{
	/// <summary>
	/// Contém métodos uteis para manipular eventos do GARMEREL.Net.
	/// </summary>
	public class SOLRITRAEventUtils
	{
		/// <summary>
		/// Método utilizado pelo desenvolvedor para remover todos os handles inseridos em um determinado delegate.
		/// </summary>
		/// <param name="target">Um objeto que facilita a utilização de reflection.</param>
		/// <param name="eventOrDelegateName">Nome do evento.</param>
		/// <param name="del">Delegate onde residem os inferface-handlers.</param>
		/// <remarks>
		/// O método captura a lista invocação de todos os handles e remove cada handle do evento
		/// por nome previamente passado.
		/// A captura de lista de invocação é feita por <c>GetInvocationList</c>
		/// não afetando o evento original.
		/// </remarks>
		public static void RemoveHandles(object target, string eventOrDelegateName, System.Delegate del)
		{
			if (target != null && del != null)
			{
				System.Type targetType = target.GetType();

				EventInfo eventInfo = targetType.GetEvent(eventOrDelegateName);

				if (eventInfo != null)
				{
					// Captura a lista de invocação do Delegate
					// Remove cada handle do Delegate
					Delegate[] delegates = (Delegate[])del.GetType().InvokeMember("GetInvocationList",
						BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, del, null);
					foreach (Delegate tempDel in delegates)
						eventInfo.RemoveEventHandler(target, tempDel);
				}
				else
				{
					// Tentar captura um Delegate por nome e zera-lo
					FieldInfo delegateInfo = targetType.GetField(eventOrDelegateName);
					if (delegateInfo != null)
					{
						delegateInfo.SetValue(target, null);
					}
				}
			}
		}
	}
}
