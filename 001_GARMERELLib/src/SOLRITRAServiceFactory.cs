/*
 * Turns registrations collected by SOLRITRAServicesBuilder into a
 * Microsoft.Extensions.DependencyInjection provider and resolves services from it.
 * BuildServiceProvider must run first, since GetService returns null until then; Dispose releases
 * the built provider.
 */
using Microsoft.Extensions.DependencyInjection;
using System;

namespace GARMEREL.Lib;

public class SOLRITRAServiceFactory : IRMSServiceFactory, IDisposable
{
    #region CAMPOS PRIVADOS DE INSTÂNCIA
    private readonly IServiceCollection _services;
    private ServiceProvider _serviceProvider;
    #endregion

    #region CONSTRUTORES
    public SOLRITRAServiceFactory()
    {
        _services = new ServiceCollection();
    }
    #endregion

    #region MÉTODOS PÚBLICOS DE INSTÂNCIA
    public void BuildServiceProvider(SOLRITRAServicesBuilder regServices)
    {
        foreach (var regData in regServices?.GetSingletonServices)
        {
            // Singletons given as instances are registered as that object; the others get a type
            // the container constructs once.
            if (regData?.ImplementationInstance != null)
                _services.Add(new ServiceDescriptor(regData.ServiceType, regData.ImplementationInstance));
            else
                _services.AddSingleton(regData.ServiceType, regData.ImplementationType);
        }
        foreach (var regData in regServices?.GetScopedServices)
            _services.AddScoped(regData.ServiceType, regData.ImplementationType);

        foreach (var regData in regServices?.GetTransientServices)
            _services.AddTransient(regData.ServiceType, regData.ImplementationType);

        // Registrations accumulate in _services, so each call builds a provider from everything
        // added so far.
        _serviceProvider = _services.BuildServiceProvider();
    }
    public TService GetService<TService>() where TService : class
    {
        if (_serviceProvider == null)
            return null;

        return _serviceProvider.GetService<TService>();
    }
    public void Dispose()
    {
        _serviceProvider?.Dispose();
    }
    #endregion
}
