/*
 * Keeps one service per type argument; Resolve gives default, which is null for a reference type,
 * when nothing was registered under that type.
 */
using System.Collections.Generic;

/// <summary>
/// Service registry: one implementation per interface type.
/// </summary>
public static class Locator
{
    private static readonly Dictionary<System.Type, object> itsServices = new Dictionary<System.Type, object>();

    public static void Register<T>(T service)
    {
        // Keyed by the type argument rather than the service's runtime type; registering again for
        // the same type replaces the earlier service.
        itsServices[typeof(T)] = service;
    }

    public static T Resolve<T>()
    {
        return itsServices.TryGetValue(typeof(T), out object service) ? (T)service : default;
    }
}
