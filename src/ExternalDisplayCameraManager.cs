using UnityEngine;

/// <summary>
/// Sets up the camera that renders the content stage to an external display.
/// </summary>
public class ExternalDisplayCameraManager
{
    private Camera itsCamera;

    public void ApplyUrpFeatureStripping(Camera camera)
    {
        camera.allowHDR = false;
        camera.allowMSAA = false;
    }

    public void SetupExternalCamera(Camera camera, int displayIndex)
    {
        Display display = Display.displays[displayIndex];
        camera.targetDisplay = displayIndex;
        camera.aspect = (float)display.renderingWidth / display.renderingHeight;
        camera.enabled = true;
        itsCamera = camera;
    }

    /// <summary>
    /// Gives the camera back its own aspect. Its enabled state and target display are left alone:
    /// the display manager parks the camera itself.
    /// </summary>
    public void Release()
    {
        if (itsCamera == null) { return; }
        itsCamera.ResetAspect();
        itsCamera = null;
    }
}
