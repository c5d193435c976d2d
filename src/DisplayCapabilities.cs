/// <summary>
/// What the engine reports of a display: its system size.
/// </summary>
public class DisplayCapabilities
{
    public int SystemWidth { get; set; }
    public int SystemHeight { get; set; }
}
