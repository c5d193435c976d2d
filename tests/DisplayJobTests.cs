using System.IO;
using Tagtool.LWRPRendering;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a display job, started through TTController as the host starts it.
/// </summary>
public class DisplayJobTests : StageTest
{
	[Fact]
	public void StartBuildsTheSceneAndBindsThePinnedDisplay()
	{
		// Mode 2 is saved before start with slots 1 and 2 plugged. Run(3.5f) is 175 frames. Reset
		// leaves Screen at 1024 wide, so the final assertion expects startup to set it to the main
		// display's 1440.
		TTGlobals.SetSettingExternalDisplayMode(2);
		Display.PlugMonitor(1, 1920, 1080, 11);
		Display.PlugMonitor(2, 1280, 720, 22);
		Start();
		Assert.NotNull(KGFAccessor.GetObject<TTSceneGraph>());
		PlayerLoop.Run(3.5f);

		Assert.Equal(new[] { 2 }, BoundIndexes());
		Assert.Contains("Startup: display 2 bound via hotplug chain", Log);
		Assert.Equal(2, ExternalCamera.targetDisplay);
		Assert.Equal(Display.MainWidth, Screen.width);
	}

	[Fact]
	public void PluggedMonitorIsBound()
	{
		// The monitor arrives after start, and a single frame is expected to bind it. The camera's
		// aspect is expected to be 1280/720 ≈ 1.778, compared to 3 decimals.
		TTGlobals.SetSettingExternalDisplayMode(1);
		Start();
		Display.PlugMonitor(1, 1280, 720, 7);
		PlayerLoop.Frame();

		DisplayBinding theBinding = Assert.Single(Manager.GetDisplayBindings());
		Assert.Equal("Main", theBinding.Viewport.itsName);
		Assert.True(Display.displays[1].active);
		Assert.True(ExternalCamera.enabled);
		Assert.Equal(1, ExternalCamera.targetDisplay);
		Assert.Equal(1280f / 720f, ExternalCamera.aspect, 3);
		Assert.Equal(7u, Assert.Single(MacExternalDisplayPresenter.Alive).CGDisplayID);
		Assert.Equal("External display 1 connected (1280x720)", Toasts);
	}

	[Fact]
	public void UnpluggedMonitorIsUnboundAndItsPinCleared()
	{
		StartPinned();
		// Only the disconnect toast is checked at the end, because the connect toast comes first
		// in the " | "-joined list. The mode is expected to drop to -1.
		Display.UnplugMonitor(1);

		Assert.Empty(Manager.GetDisplayBindings());
		Assert.Equal(-1, TTGlobals.GetSettingExternalDisplayMode());
		Assert.EndsWith("External display 1 disconnected (1920x1080)", Toasts);
		Assert.Empty(MacExternalDisplayPresenter.Alive);
	}

	[Fact]
	public void PinFollowsTheMonitorAfterARestart()
	{
		// The pinned monitor's id 11 is expected to be stored as the identity "11".
		StartPinned(theID: 11);
		Assert.Equal("11", TTGlobals.GetSettingExternalDisplayIdentity());

		// Reset empties the slots and the onDisplaysUpdated handlers, so the monitors are plugged
		// again with their slots swapped. Id 11 now sits in slot 2, and both the binding and the
		// mode are expected to move there.
		PlayerLoop.Reset();
		Display.PlugMonitor(1, 1280, 720, 22);
		Display.PlugMonitor(2, 1920, 1080, 11);
		Start();
		PlayerLoop.Run(3.5f);

		Assert.Equal(new[] { 2 }, BoundIndexes());
		Assert.Equal(2, TTGlobals.GetSettingExternalDisplayMode());
	}

	[Fact]
	public void ModeSettingRebindsDisplays()
	{
		Display.PlugMonitor(1, 1920, 1080, 11);
		Display.PlugMonitor(2, 1280, 720, 22);
		Start();
		Assert.Empty(Manager.GetDisplayBindings());

		// No frame runs between these calls, so each mode value is expected to rebind at once, and
		// "-1" to unbind.
		TTGlobals.SetSetting(TTSetting.ExternalDisplayMode, "1");
		Assert.Equal(new[] { 1 }, BoundIndexes());
		TTGlobals.SetSetting(TTSetting.ExternalDisplayMode, "2");
		Assert.Equal(new[] { 2 }, BoundIndexes());
		TTGlobals.SetSetting(TTSetting.ExternalDisplayMode, "-1");
		Assert.Empty(Manager.GetDisplayBindings());
	}

	[Fact]
	public void DemoModeReleasesAndRebinds()
	{
		StartPinned();
		// Entering demo mode is expected to disable the camera, reset its targetDisplay to 0 and
		// destroy the presenter.
		TTGlobals.SetSetting(TTSetting.DemoMode, true);
		Assert.Empty(Manager.GetDisplayBindings());
		Assert.False(ExternalCamera.enabled);
		Assert.Equal(0, ExternalCamera.targetDisplay);
		Assert.Empty(MacExternalDisplayPresenter.Alive);

		// A monitor plugged in demo mode is only logged.
		Display.PlugMonitor(2, 1280, 720, 22);
		Assert.Contains("Display connected in demo mode", Log);
		Assert.Empty(Manager.GetDisplayBindings());

		// Leaving demo mode is expected to rebind the pinned slot 1 (id 11), not the newly plugged
		// slot 2.
		TTGlobals.SetSetting(TTSetting.DemoMode, false);
		Assert.Equal(new[] { 1 }, BoundIndexes());
		Assert.Equal(11u, Assert.Single(MacExternalDisplayPresenter.Alive).CGDisplayID);
	}

	[Fact]
	public void CanvasFollowsTheBoundDisplayInAutoAndTheStoredCanvasInManual()
	{
		// In auto, a 1280x720 monitor is expected to give canvas resolution 720 (the height),
		// aspect ≈ 1.778 and a 1280x720 target texture. Unplugging it falls back to the main
		// height of 900.
		TTGlobals.SetSetting(TTSetting.CanvasResolutionAuto, true);
		StartPinned(1280, 720);
		Assert.Equal(720, TTGlobals.GetSettingCanvasResolution());
		Assert.Equal(1280f / 720f, TTGlobals.GetSettingCanvasAspect(), 3);
		Assert.Equal((1280, 720), (ExternalCamera.targetTexture.width, ExternalCamera.targetTexture.height));

		Display.UnplugMonitor(1);
		Assert.Equal(Display.MainHeight, TTGlobals.GetSettingCanvasResolution());

		// In manual, an aspect of 2 and a resolution of 500 are expected to give a 1000x500
		// texture, the width being 500 × 2.
		TTGlobals.SetSetting(TTSetting.CanvasResolutionAuto, false);
		TTGlobals.SetSetting(TTSetting.CanvasAspect, 2f);
		TTGlobals.SetSetting(TTSetting.CanvasResolution, 500);
		Assert.Equal((1000, 500), (ExternalCamera.targetTexture.width, ExternalCamera.targetTexture.height));
	}

	[Fact]
	public void DisplayMatchedBeforeTheDataIsReadIsBoundOnceReadingEnds()
	{
		// itsDataPath is the persistent data path that StageTest sets for each test.
		Directory.CreateDirectory(Path.Combine(itsDataPath, "Data"));
		File.WriteAllText(Path.Combine(itsDataPath, "Data", "a.show"), "a");
		File.WriteAllText(Path.Combine(itsDataPath, "Data", "b.show"), "b");
		Display.PlugMonitor(1, 1920, 1080, 11);
		Start();
		Manager.SetExternalDisplayPin(1);
		Assert.Empty(Manager.GetDisplayBindings());
		Assert.Contains("storing as pending", Log);

		// One file a frame: the frame that ends the reading binds it, before any poll could.
		PlayerLoop.Frame();
		PlayerLoop.Frame();
		Assert.Equal(new[] { 1 }, BoundIndexes());
		// Both files are expected to have been read after the two frames.
		Assert.Equal(2, KGFAccessor.GetObject<TTDataStore>().itsFiles.Count);
	}

	[Fact]
	public void OsDisplayChangeRescansAtOnce()
	{
		// The plug after start is expected to bind without a frame running.
		TTGlobals.SetSettingExternalDisplayMode(1);
		Start();
		Display.PlugMonitor(1, 1920, 1080, 11);
		Assert.Equal(new[] { 1 }, BoundIndexes());

		Display.UnplugMonitor(1);
		Assert.Empty(Manager.GetDisplayBindings());
		// arrayLen stays 2 after the unplug, because UnplugMonitor keeps slot 1 with size 0.
		Assert.Contains("[TTDisplayDiag] OnNativeDisplayChange: arrayLen=2, bindings=0", Log);
	}

	[Fact]
	public void BindingsFollowTheViewports()
	{
		StartPinned();
		TTSceneGraph theSceneGraph = KGFAccessor.GetObject<TTSceneGraph>();
		// Destroying the viewport is expected to keep the binding with a null viewport; a new
		// viewport is then expected to fill that same binding.
		theSceneGraph.DestroyViewport(theSceneGraph.GetMainViewport());
		Assert.Null(Manager.GetDisplayBindings()[0].Viewport);

		TTSceneGraphViewport theViewport = theSceneGraph.CreateViewport("Second");
		Assert.Same(theViewport, Manager.GetDisplayBindings()[0].Viewport);
	}

	[Fact]
	public void QueriesListTheActiveExternalDisplays()
	{
		// Plugging slot 3 also creates slot 2 with size 0. The expected list has only slots 1 and
		// 3, with the zero id of slot 3 giving -1. The connected-display count is expected to be 0
		// all the same.
		Display.PlugMonitor(1, 1280, 720, 7);
		Display.PlugMonitor(3, 800, 600, 0);
		Start();

		var theInfo = Manager.GetAvailableDisplayInfo();
		Assert.Equal(new[] { (1, 1280, 720, 2), (3, 800, 600, -1) },
			theInfo.ConvertAll(theDisplay => (theDisplay.DisplayIndex, theDisplay.Width, theDisplay.Height, theDisplay.OsDisplayNumber)));
		Assert.Equal(600, Manager.GetDisplayCapabilities(3).SystemHeight);
		Assert.Equal(0, Manager.GetNumberOfConnectedDisplays());
	}

	[Fact]
	public void EachFrameSetsTheViewportCameraAndPresents()
	{
		Start();
		PlayerLoop.Frame();
		Camera theViewportCamera = KGFAccessor.GetObject<TTSceneGraph>().itsViewportCamera;
		// After Start and one more frame, with nothing bound, the viewport camera is expected to
		// be off.
		Assert.False(theViewportCamera.enabled);

		Manager.SetExternalDisplayPin(1);
		Display.PlugMonitor(1, 1920, 1080, 11);
		// The plug binds at once, and Run(0.1f) is 5 frames, so 5 presented frames means one per
		// frame.
		PlayerLoop.Run(0.1f);
		Assert.True(theViewportCamera.enabled);
		Assert.Equal(5, MacExternalDisplayPresenter.Alive[0].FramesPresented);

		TTGlobals.SetSetting(TTSetting.DemoMode, true);
		// Demo mode is expected to turn the camera off without waiting for a frame.
		Assert.False(theViewportCamera.enabled);
	}

	[Fact]
	public void JoinedSessionIsLogged()
	{
		Start();
		KGFAccessor.GetObject<TTNetworkClient>().JoinSession();
		// No monitor is plugged, so the logged flag is expected to read False.
		Assert.Contains("[TTDisplayManager] Joined network session (HasDisplayConnected=False)", Log);
	}
}
