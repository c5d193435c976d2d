/// <summary>
/// Creates and destroys viewports and raises an event for each; TTSceneGraph implements it and is
/// registered under it.
/// </summary>
public interface IViewportManager
{
    event System.Action<TTSceneGraphViewport> OnViewportCreated;
    event System.Action<TTSceneGraphViewport> OnViewportDestroy;

    TTSceneGraphViewport GetMainViewport();
    TTSceneGraphViewport CreateViewport(string name);
    void DestroyViewport(TTSceneGraphViewport viewport);
}
