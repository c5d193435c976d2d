/// <summary>
/// The show's data object, looked up through KGFAccessor.
/// </summary>
public class TTData : KGFObject
{
}
