/*
 * Collects service registrations by lifetime for SOLRITRAServiceFactory, which reads them through
 * the internal getters and copies them into a DI container. Each Add method records a descriptor
 * in the set for its lifetime and returns the builder so calls can be chained.
 */
using System.Collections.Generic;

namespace GARMEREL.Lib;

/// <summary>
/// Pairs a service type with either an implementation type or an existing instance; whichever is
/// not passed stays null, and SOLRITRAServiceFactory prefers a non-null instance.
/// </summary>
public class SOLRITRAServiceDescriptor
{
    #region PROPRIEDADES
    public System.Type ServiceType { get; }
    public System.Type ImplementationType { get; }
    public object ImplementationInstance { get; }
    #endregion

    #region MÉTODOS PÚBLICOS
    public SOLRITRAServiceDescriptor(System.Type serviceType, System.Type implementationType)
    {
        ServiceType = serviceType;
        ImplementationType = implementationType;
    }
    public SOLRITRAServiceDescriptor(System.Type serviceType, object implementationInstance)
    {
        ServiceType = serviceType;
        ImplementationInstance = implementationInstance;
    }
    #endregion
}
public class SOLRITRAServicesBuilder : IRMSServicesBuilder
{
    #region PROPRIEDADES AUTOMATICAS
    internal IEnumerable<SOLRITRAServiceDescriptor> GetSingletonServices => _singletonServices;
    internal IEnumerable<SOLRITRAServiceDescriptor> GetTransientServices => _transientServices;
    internal IEnumerable<SOLRITRAServiceDescriptor> GetScopedServices => _scopedServices;
    #endregion

    #region CAMPOS
    /// <summary>
    /// The descriptor class does not override equality, so these sets compare by reference and keep
    /// repeated registrations of the same types.
    /// </summary>
    HashSet<SOLRITRAServiceDescriptor> _singletonServices = new();
    HashSet<SOLRITRAServiceDescriptor> _transientServices = new();
    HashSet<SOLRITRAServiceDescriptor> _scopedServices = new();
    #endregion

    #region MÉTODOS PÚBLICOS DE INSTÂNCIA
    /// <summary>
    /// Registers a ready instance under a Type known only at run time.
    /// </summary>
    public IRMSServicesBuilder AddSingleton(System.Type serviceType, object ImplementationInstance)
    {
        _singletonServices.Add(new SOLRITRAServiceDescriptor(serviceType, ImplementationInstance));
        return this;
    }
    public IRMSServicesBuilder AddSingleton<TService>(TService implementationInstance) where TService : class
    {
        _singletonServices.Add(new SOLRITRAServiceDescriptor(typeof(TService), implementationInstance));
        return this;
    }

    /// <summary>
    /// The constraints require TImplementation to be a class assignable to TService, checked at
    /// compile time.
    /// </summary>
    public IRMSServicesBuilder AddScoped<TService, TImplementation>()
        where TService : class
        where TImplementation : class, TService
    {
        _scopedServices.Add(new SOLRITRAServiceDescriptor(typeof(TService), typeof(TImplementation)));
        return this;
    }

    public IRMSServicesBuilder AddSingleton<TService, TImplementation>()
        where TService : class
        where TImplementation : class, TService
    {
        _singletonServices.Add(new SOLRITRAServiceDescriptor(typeof(TService), typeof(TImplementation)));
        return this;
    }
    public IRMSServicesBuilder AddTransient<TService, TImplementation>()
        where TService : class
        where TImplementation : class, TService
    {
        _transientServices.Add(new SOLRITRAServiceDescriptor(typeof(TService), typeof(TImplementation)));
        return this;
    }
    #endregion
}
