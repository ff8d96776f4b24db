namespace GARMEREL.Lib
{
	/// <summary>Builder para os services;</summary>
	public interface IRMSServicesBuilder
	{
		#region IRMSServicesBuilder AddSingleton<TService>(TService implementationInstance)
		/// <summary>
		/// Adds a singleton service of the type specified in TService with an instance specified in implementationInstance.
		/// </summary>
		/// <typeparam name="TService">The type of the service to add.</typeparam>
		/// <param name="implementationInstance">The instance of the service.</param>
		/// <returns>Returns the builder.</returns>
		IRMSServicesBuilder AddSingleton<TService>(TService implementationInstance) where TService : class;
		#endregion
		#region IRMSServicesBuilder AddSingleton<TService, TImplementation>()
		/// <summary>
		/// Adds a singleton service of the type specified in TService with an implementation type specified in TImplementation.
		/// </summary>
		/// <typeparam name="TService">The type of the service to add.</typeparam>
		/// <typeparam name="TImplementation">The type of the service implementation to add.</typeparam>
		/// <returns>Returns the builder.</returns>
		IRMSServicesBuilder AddSingleton<TService, TImplementation>() where TService : class where TImplementation : class, TService;
		#endregion
		#region IRMSServicesBuilder AddTransient<TService, TImplementation>()
		/// <summary>
		/// Adds a transient service of the type specified in TService with an implementation type specified in TImplementation.
		/// </summary>
		/// <typeparam name="TService">The type of the service to add.</typeparam>
		/// <typeparam name="TImplementation">The type of the service implementation to add.</typeparam>
		/// <returns>Returns the builder.</returns>
		IRMSServicesBuilder AddTransient<TService, TImplementation>() where TService : class where TImplementation : class, TService;
		#endregion
		#region IRMSServicesBuilder AddScoped<TService, TImplementation>()
		/// <summary>
		/// Adds a scoped service of the type specified in TService with an implementation type specified in TImplementation.
		/// </summary>
		/// <typeparam name="TService">The type of the service to add.</typeparam>
		/// <typeparam name="TImplementation">The type of the service implementation to add.</typeparam>
		/// <returns>Returns the builder.</returns>
		IRMSServicesBuilder AddScoped<TService, TImplementation>() where TService : class where TImplementation : class, TService;
		#endregion
	}
}
