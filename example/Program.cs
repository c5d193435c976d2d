// The host's part: starts the engine stand-in with the start object, runs the first frame, then
// carries out one command a line from standard input (see README.md), as the OS, the user and the
// settings screen would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Tagtool.LWRPRendering;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Each command line is split into words and run by Execute; a failing command prints its exception
/// message and reading goes on.
/// </summary>
static class Program
{
	/// <summary>
	/// Holds objects hidden by "hide" under the name given, since GameObject.Find passes over
	/// inactive objects and "show" could not find them again; hiding the same name twice keeps the
	/// later object.
	/// </summary>
	static readonly Dictionary<string, GameObject> theHiddenObjects = new Dictionary<string, GameObject>();

	static void Main()
	{
		// Makes the invariant culture the default, so numbers parse and print alike on every
		// machine, for example an aspect prints as 1.778.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		// Adding the component runs TTController's Awake at once, which creates and activates the
		// objects looked up below.
		new GameObject("TTController").AddComponent<TTController>();
		// One frame runs before any command, so TTController's Start, which initializes the
		// services and starts reading data, has already run.
		PlayerLoop.Frame();
		// Looked up once here, so a later "hide" of the panel or recorder does not stop "status"
		// from reading them.
		TTGuiVideoCodecController thePanel = GameObject.Find("VideoCodecPanel").GetComponent<TTGuiVideoCodecController>();
		TTVideoRecorderAVPro theRecorder = GameObject.Find("TTVideoRecorderAVPro").GetComponent<TTVideoRecorderAVPro>();

		string theLine;
		while ((theLine = Console.ReadLine()) != null)
		{
			// Runs of spaces count as one separator, so "wait  2" gives the two words "wait" and
			// "2".
			string[] theWords = theLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines whose first word starts with # are skipped without being
			// echoed.
			if (theWords.Length == 0 || theWords[0].StartsWith("#")) continue;
			Console.WriteLine("> " + theLine.Trim());
			if (theWords[0] == "quit") break;
			// A missing argument, a number that does not parse or an object that is not found
			// throws, and the message is printed.
			try
			{
				Execute(theWords, thePanel, theRecorder);
			}
			catch (Exception theException)
			{
				Console.WriteLine("cannot do that: " + theException.Message);
			}
		}
		// Reached both on "quit" and at the end of input.
		PlayerLoop.Quit();
	}

	static void Execute(string[] theWords, TTGuiVideoCodecController thePanel, TTVideoRecorderAVPro theRecorder)
	{
		// Looked up again for every command rather than kept.
		TTDisplayManager theDisplayManager = KGFAccessor.GetObject<TTDisplayManager>();
		TTSceneGraph theSceneGraph = KGFAccessor.GetObject<TTSceneGraph>();
		switch (theWords[0])
		{
			case "plug":
				// Takes four numbers in order: three integers and a final unsigned one.
				Display.PlugMonitor(int.Parse(theWords[1]), int.Parse(theWords[2]), int.Parse(theWords[3]), uint.Parse(theWords[4]));
				break;
			case "unplug":
				Display.UnplugMonitor(int.Parse(theWords[1]));
				break;
			case "wait":
				PlayerLoop.Run(float.Parse(theWords[1], CultureInfo.InvariantCulture));
				break;
			case "pin":
				theDisplayManager.SetExternalDisplayPin(int.Parse(theWords[1]));
				break;
			case "set":
				// The words after the setting name are joined again with single spaces, so a value
				// may contain spaces; an unknown setting name throws. For example, "set
				// CanvasAspect 1.5" stores "1.5" and notifies the Graphics group.
				TTGlobals.SetSetting(Enum.Parse<TTSetting>(theWords[1]), string.Join(" ", theWords.Skip(2)));
				break;
			case "press":
				// "press H264" finds the object "ButtonH264" and sends it a pointer-up; a button
				// that is not interactable ignores it.
				GameObject.Find("Button" + theWords[1]).GetComponent<TTGuiButton>().OnPointerUp(new PointerEventData());
				break;
			case "hide":
				// An unknown name gives null here, and the next line throws.
				GameObject theObject = GameObject.Find(theWords[1]);
				theObject.SetActive(false);
				theHiddenObjects[theWords[1]] = theObject;
				break;
			// A name that is neither active nor hidden throws a missing-key error.
			case "show":
				(GameObject.Find(theWords[1]) ?? theHiddenObjects[theWords[1]]).SetActive(true);
				break;
			case "viewport":
				// Any second word other than "add" removes the first viewport with the given name,
				// and throws if there is none.
				if (theWords[1] == "add")
				{
					theSceneGraph.CreateViewport(theWords[2]);
				}
				else
				{
					theSceneGraph.DestroyViewport(theSceneGraph.itsViewports.First(theViewport => theViewport.itsName == theWords[2]));
				}
				break;
			case "join":
				KGFAccessor.GetObject<TTNetworkClient>().JoinSession();
				break;
			case "status":
				PrintStatus(theDisplayManager, theSceneGraph, thePanel, theRecorder);
				break;
			default:
				// An unknown command is printed rather than thrown, so it is echoed without
				// "cannot do that".
				Console.WriteLine("unknown command: " + theWords[0]);
				break;
		}
	}

	static void PrintStatus(TTDisplayManager theDisplayManager, TTSceneGraph theSceneGraph, TTGuiVideoCodecController thePanel, TTVideoRecorderAVPro theRecorder)
	{
		// Lists every engine display slot, the main display at 0 included.
		for (int i = 0; i < Display.displays.Length; i++)
		{
			Display theDisplay = Display.displays[i];
			Console.WriteLine($"display {i}: system {theDisplay.systemWidth}x{theDisplay.systemHeight}, rendering {theDisplay.renderingWidth}x{theDisplay.renderingHeight}, active {theDisplay.active}");
		}
		foreach (DisplayInfo theInfo in theDisplayManager.GetAvailableDisplayInfo())
		{
			DisplayCapabilities theCapabilities = theDisplayManager.GetDisplayCapabilities(theInfo.DisplayIndex);
			Console.WriteLine($"available: index {theInfo.DisplayIndex}, {theInfo.Width}x{theInfo.Height}, OS display {theInfo.OsDisplayNumber}, capabilities {theCapabilities.SystemWidth}x{theCapabilities.SystemHeight}");
		}
		Console.WriteLine($"bindings: {theDisplayManager.GetNumberOfConnectedDisplays()}");
		foreach (DisplayBinding theBinding in theDisplayManager.GetDisplayBindings())
		{
			// A binding without a viewport prints "none".
			Console.WriteLine($"  display {theBinding.DisplayIndex}, {theBinding.Width}x{theBinding.Height}, viewport {theBinding.Viewport?.itsName ?? "none"}");
		}
		Camera theCamera = theDisplayManager.itsExternalDisplayCamera;
		RenderTexture theTexture = theCamera.targetTexture;
		// A camera without a target texture prints "none" for the texture.
		Console.WriteLine($"external camera: enabled {theCamera.enabled}, target display {theCamera.targetDisplay}, texture {(theTexture == null ? "none" : theTexture.width + "x" + theTexture.height)}, aspect {theCamera.aspect:F3}");
		Console.WriteLine($"viewport camera: enabled {theSceneGraph.ViewportCameraActive()}; viewports: {string.Join(", ", theSceneGraph.itsViewports.Select(theViewport => theViewport.itsName))}");
		Console.WriteLine($"settings: ExternalDisplayMode {TTGlobals.GetSettingExternalDisplayMode()}, identity '{TTGlobals.GetSettingExternalDisplayIdentity()}', DemoMode {TTGlobals.GetSetting(TTSetting.DemoMode, false)}, canvas {TTGlobals.GetSettingCanvasResolution()} aspect {TTGlobals.GetSettingCanvasAspect():F3} auto {TTGlobals.GetSetting(TTSetting.CanvasResolutionAuto, false)}, codec {TTGlobals.GetSettingVideoCodec()}");
		foreach (MacExternalDisplayPresenter thePresenter in MacExternalDisplayPresenter.Alive)
		{
			Console.WriteLine($"presenter: display id {thePresenter.CGDisplayID}, {thePresenter.FramesPresented} frames");
		}
		Console.WriteLine($"toasts: {string.Join(" | ", KGFAccessor.GetObject<TTGuiMessageSystem>().itsMessages)}");
		TTGuiButton[] theButtons = { thePanel.itsButton_H264, thePanel.itsButton_HEVC, thePanel.itsButton_Hap, thePanel.itsButton_Animation, thePanel.itsButton_ProRes422, thePanel.itsButton_ProRes4444 };
		// Lists the names of the toggled codec buttons, or nothing when none is toggled.
		Console.WriteLine($"codec buttons toggled: {string.Join(", ", theButtons.Where(theButton => theButton.IsToggled).Select(theButton => theButton.name))}; recorder codec {theRecorder.itsVideoCodec}");
		Console.WriteLine($"capture settings menu open: {KGFAccessor.GetObject<TTGuiMenuManager>().itsMenuCaptureSettings.activeSelf}");
	}
}
