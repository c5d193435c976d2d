using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Platform display APIs: the OS display-change hook, the native identity of each display and the
/// set of displays the program holds.
/// </summary>
public class DisplayHandlingService
{
    private System.Action itsDisplayChangeHook;
    private readonly HashSet<int> itsHeldDisplays = new HashSet<int>();

    [System.Runtime.InteropServices.DllImport("DisplayWindowControl",
        EntryPoint = "TTGetCGDisplayIDForScreen")]
    private static extern uint TTGetCGDisplayIDForScreen(int unityIndex);

    public void InstallDisplayChangeHook(System.Action onDisplayChange)
    {
        itsDisplayChangeHook = onDisplayChange;
        Display.onDisplaysUpdated += itsDisplayChangeHook;
    }

    public void Shutdown()
    {
        Display.onDisplaysUpdated -= itsDisplayChangeHook;
    }

    /// <summary>
    /// The native identity of the display in a Unity slot, or null when the plugin knows none.
    /// </summary>
    public DisplayIdentity GetNativeIdentityForUnityIndex(int unityIndex)
    {
        uint displayID = TTGetCGDisplayIDForScreen(unityIndex);
        if (displayID == 0) { return null; }
        return new DisplayIdentity { DeviceId = displayID.ToString(), OsDisplayNumber = unityIndex + 1 };
    }

    /// <summary>
    /// Identities of the external slots 1..n, in order; an entry is null where the slot has none.
    /// </summary>
    public List<DisplayIdentity> EnumerateConnectedDisplayIdentities()
    {
        var identities = new List<DisplayIdentity>();
        for (int i = 1; i < Display.displays.Length; i++)
        {
            identities.Add(GetNativeIdentityForUnityIndex(i));
        }
        return identities;
    }

    public void ConfigureDisplay(int displayIndex, int width, int height)
    {
        Display.displays[displayIndex].SetRenderingResolution(width, height);
    }

    public void NotifyDisplayActivated(int displayIndex)
    {
        itsHeldDisplays.Add(displayIndex);
    }

    public void ReleaseDisplay(int displayIndex)
    {
        itsHeldDisplays.Remove(displayIndex);
    }

    /// <summary>
    /// True when a display the program holds no longer shows a live display in its slot.
    /// </summary>
    public bool HasHwndMigratedOffExternal(int displayIndex)
    {
        if (!itsHeldDisplays.Contains(displayIndex)) { return false; }
        if (displayIndex >= Display.displays.Length) { return true; }
        Display display = Display.displays[displayIndex];
        return display.systemWidth <= 0 || display.systemHeight <= 0;
    }

    public void EnsureMainWindowHasChrome()
    {
        // On this platform activating a display leaves the main window's frame alone, so nothing is to be restored.
    }

    public DisplayCapabilities GetDisplayCapabilities(int displayIndex)
    {
        Display display = Display.displays[displayIndex];
        return new DisplayCapabilities { SystemWidth = display.systemWidth, SystemHeight = display.systemHeight };
    }
}
