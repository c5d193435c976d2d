/// <summary>
/// Marker for the network service; TTController registers TTNetworkClient under it.
/// </summary>
public interface INetwork
{
}
