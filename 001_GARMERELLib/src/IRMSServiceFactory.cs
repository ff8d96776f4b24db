namespace GARMEREL.Lib
{

	/// <summary>Interface para factory de services</summary>
	public interface IRMSServiceFactory
	{
		#region .: Configuration Methods :
		/// <summary>
		/// Obtém serviço dentro das injeções feitas no método <see cref="BuildServiceProvider"/>
		/// </summary>
		/// <typeparam name="TService">O tipo da Interface solicitada</typeparam>
		/// <returns>O serviço solicitado</returns>
		TService GetService<TService>() where TService : class;

		#region void BuildServiceProvider(SOLRITRAServicesBuilder regServices);
		/// <summary>Build a service provider</summary>
		/// <param name="regServices">builder</param>
		void BuildServiceProvider(SOLRITRAServicesBuilder regServices);
		#endregion
		#endregion

	}
}
