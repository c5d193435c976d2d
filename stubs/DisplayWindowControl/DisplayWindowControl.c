/* Stand-in for the native DisplayWindowControl plugin: answers the OS display id of the monitor
 * in a Unity display slot from a table that the engine stand-in fills when a monitor is plugged
 * in (its id) or taken out (0). */
#include <stdint.h>

#define TT_MAX_SCREENS 64

static uint32_t theDisplayIDs[TT_MAX_SCREENS];

uint32_t TTGetCGDisplayIDForScreen(int unityIndex)
{
    return unityIndex >= 0 && unityIndex < TT_MAX_SCREENS ? theDisplayIDs[unityIndex] : 0;
}

void TTStandInSetDisplayIDForScreen(int unityIndex, uint32_t displayID)
{
    if (unityIndex >= 0 && unityIndex < TT_MAX_SCREENS)
    {
        theDisplayIDs[unityIndex] = displayID;
    }
}
