using UnityEngine;

public static class DisplayPlatformCapabilities
{
    // Platforms that drive at most one external display, where Auto binds it.
    public static bool IsSingleExternalDisplayPlatform => Application.platform == RuntimePlatform.IPhonePlayer;
}
