// Stand-in for the Unity engine's Display and Screen. Slot 0 is the main display. Stand-in-only:
// PlugMonitor/UnplugMonitor put a monitor into a slot or take it out (the slot stays, with size 0),
// hand its display id to the native plugin stand-in and raise onDisplaysUpdated, as the OS would.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public class Display
	{
		public const int MainWidth = 1440;
		public const int MainHeight = 900;

		public static Display[] displays = { new Display(MainWidth, MainHeight) };
		public static Display main => displays[0];
		public static event Action onDisplaysUpdated;

		public int systemWidth { get; private set; }
		public int systemHeight { get; private set; }
		public int renderingWidth { get; private set; }
		public int renderingHeight { get; private set; }
		public bool active { get; private set; }

		[DllImport("DisplayWindowControl")]
		static extern void TTStandInSetDisplayIDForScreen(int unityIndex, uint displayID);

		Display(int theWidth, int theHeight)
		{
			SetSize(theWidth, theHeight);
			active = theWidth > 0;
		}

		void SetSize(int theWidth, int theHeight)
		{
			systemWidth = renderingWidth = theWidth;
			systemHeight = renderingHeight = theHeight;
		}

		public void Activate()
		{
			active = true;
		}

		public void SetRenderingResolution(int theWidth, int theHeight)
		{
			renderingWidth = theWidth;
			renderingHeight = theHeight;
		}

		public static void PlugMonitor(int theSlot, int theWidth, int theHeight, uint theDisplayID)
		{
			if (theSlot >= displays.Length)
			{
				int theOldLength = displays.Length;
				Array.Resize(ref displays, theSlot + 1);
				for (int i = theOldLength; i < displays.Length; i++)
				{
					displays[i] = new Display(0, 0);
				}
			}
			displays[theSlot].SetSize(theWidth, theHeight);
			TTStandInSetDisplayIDForScreen(theSlot, theDisplayID);
			onDisplaysUpdated?.Invoke();
		}

		public static void UnplugMonitor(int theSlot)
		{
			displays[theSlot].SetSize(0, 0);
			displays[theSlot].active = false;
			TTStandInSetDisplayIDForScreen(theSlot, 0);
			onDisplaysUpdated?.Invoke();
		}

		internal static void Reset()
		{
			for (int i = 1; i < displays.Length; i++)
			{
				TTStandInSetDisplayIDForScreen(i, 0);
			}
			displays = new[] { new Display(MainWidth, MainHeight) };
			onDisplaysUpdated = null;
			Screen.SetResolution(1024, 768, false);
		}
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 768;
		public static bool fullScreen { get; private set; }

		/// <summary>
		/// Here the new size applies at once, while Unity applies a resolution change only after
		/// the current frame ends.
		/// </summary>
		public static void SetResolution(int theWidth, int theHeight, bool theFullScreen)
		{
			width = theWidth;
			height = theHeight;
			fullScreen = theFullScreen;
		}
	}
}
