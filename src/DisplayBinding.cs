using UnityEngine;

/// <summary>
/// An external display bound to the content stage, with the viewport it shows.
/// </summary>
public class DisplayBinding
{
    public Display Display { get; set; }
    public int DisplayIndex { get; set; }
    public string DisplayID { get; set; }
    public TTSceneGraphViewport Viewport { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
}
