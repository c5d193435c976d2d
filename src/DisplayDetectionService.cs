using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Detects external displays coming and going by comparing each poll of Display.displays with
/// the last one.
/// </summary>
public class DisplayDetectionService
{
    public event System.Action<Display> OnDisplayConnected;
    public event System.Action<Display> OnDisplayDisconnected;

    // Active state of each external slot at the last poll.
    private readonly List<bool> itsLastActive = new List<bool>();

    public bool IsDisplayActive(int displayIndex)
    {
        if (displayIndex < 0 || displayIndex >= Display.displays.Length) { return false; }
        Display display = Display.displays[displayIndex];
        return display.systemWidth > 0 && display.systemHeight > 0;
    }

    public void PollDisplays()
    {
        for (int i = 1; i < Display.displays.Length; i++)
        {
            while (itsLastActive.Count <= i)
            {
                itsLastActive.Add(false);
            }

            bool active = IsDisplayActive(i);
            if (active == itsLastActive[i]) { continue; }

            // Stored before the event is raised, so a poll from inside a handler sees no change.
            itsLastActive[i] = active;
            if (active)
            {
                OnDisplayConnected?.Invoke(Display.displays[i]);
            }
            else
            {
                OnDisplayDisconnected?.Invoke(Display.displays[i]);
            }
        }
    }
}
