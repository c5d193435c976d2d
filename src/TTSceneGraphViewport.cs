/// <summary>
/// A named view of the scene graph that a display can show.
/// </summary>
public class TTSceneGraphViewport
{
	public string itsName;
}
