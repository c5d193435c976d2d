/// <summary>
/// Reads and sets whether the scene graph's viewport camera is enabled.
/// </summary>
public interface ISceneGraphCameraManager
{
    bool ViewportCameraActive();
    void SetViewportCameraActive(bool active);
}
