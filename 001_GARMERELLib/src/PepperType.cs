namespace GARMEREL.Lib;

/// <summary>
/// Origem do "pepper" (segredo somado à senha antes do hash BCrypt).
/// </summary>
public enum PepperType
{
    /// <summary>
    /// Sem pepper.
    /// </summary>
    None = 0,
}
