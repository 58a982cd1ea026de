namespace Obdalio.Business.Methods;

/// <summary>
/// Marker of a method a module offers on its channel (see ExtendMethodManager).
/// </summary>
public interface IExtendMethod
{
}
