/// <summary>
/// An active external display as the display picker lists it.
/// </summary>
public class DisplayInfo
{
    public int DisplayIndex { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public int OsDisplayNumber { get; set; }
}
