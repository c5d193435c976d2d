using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on.
/// </summary>
public class RuleTests : StageTest
{
	[Fact]
	public void SettingsNotifyTheirGroupsFilteredSubscribersAndSurviveARead()
	{
		List<string> theCalls = new List<string>();
		System.Action<TTSetting> theDisplayHandler = theSetting => theCalls.Add("Display:" + theSetting);
		System.Action<TTSetting> theGraphicsHandler = theSetting => theCalls.Add("Graphics:" + theSetting);
		// The Display group is subscribed unfiltered and the Graphics group only for
		// CanvasResolution. The expected calls show that the aspect and codec changes reach
		// neither handler.
		TTGlobals.Display.Subscribe(theDisplayHandler);
		TTGlobals.Graphics.Subscribe(theGraphicsHandler, TTSetting.CanvasResolution);
		try
		{
			TTGlobals.SetSetting(TTSetting.DemoMode, true);
			TTGlobals.SetSettingCanvasAspect(1.5f);
			TTGlobals.SetSettingCanvasResolution(720);
			TTGlobals.SetSettingVideoCodec("HEVC");
		}
		finally
		{
			// Unsubscribing in finally removes the handlers even if a setter throws.
			TTGlobals.Display.Unsubscribe(theDisplayHandler);
			TTGlobals.Graphics.Unsubscribe(theGraphicsHandler);
		}
		Assert.Equal(new[] { "Display:DemoMode", "Graphics:CanvasResolution" }, theCalls);

		// Reset saves PlayerPrefs on quitting and reloads them from the file, so these values are
		// expected back after the engine restart.
		PlayerLoop.Reset();
		Assert.True(TTGlobals.GetSetting(TTSetting.DemoMode, false));
		Assert.Equal(1.5f, TTGlobals.GetSettingCanvasAspect());
		Assert.Equal(720, TTGlobals.GetSettingCanvasResolution());
	}

	[Fact]
	public void AutoIsOffExceptOnSingleDisplayPlatformsAndAnUnmatchedIdentityStartsOff()
	{
		Display.PlugMonitor(1, 1920, 1080, 11);
		Start();
		PlayerLoop.Run(3.5f);
		Assert.Empty(Manager.GetDisplayBindings());

		PlayerLoop.Reset();
		Application.SetPlatform(RuntimePlatform.IPhonePlayer);
		Display.PlugMonitor(1, 1920, 1080, 11);
		Start();
		PlayerLoop.Run(3.5f);
		Assert.Single(Manager.GetDisplayBindings());

		PlayerLoop.Reset();
		// Identity "99" matches no plugged id (11), so startup is expected to log that it starts
		// in Off while the stored mode stays 1.
		TTGlobals.SetSettingExternalDisplayMode(1);
		TTGlobals.SetSettingExternalDisplayIdentity("99");
		Display.PlugMonitor(1, 1920, 1080, 11);
		Start();
		PlayerLoop.Run(3.5f);
		Assert.Contains("persisted display identity not currently connected; starting in Off", Log);
		Assert.Equal(1, TTGlobals.GetSettingExternalDisplayMode());
	}

	[Fact]
	public void DisconnectKeepsAutoAndAutoRebindsOnReconnect()
	{
		Application.SetPlatform(RuntimePlatform.IPhonePlayer);
		Start();
		Display.PlugMonitor(1, 1920, 1080, 11);
		Display.UnplugMonitor(1);
		// After unplugging, the mode is expected to be 0. After a pinned monitor is pulled in
		// DisplayJobTests it is -1 instead.
		Assert.Equal(0, TTGlobals.GetSettingExternalDisplayMode());

		Display.PlugMonitor(1, 1920, 1080, 11);
		Assert.Single(Manager.GetDisplayBindings());
	}

	[Fact]
	public void DetectionReportsEachConnectAndDisconnectOnce()
	{
		// The service is built alone, outside TTController. Slots are recorded by array index,
		// which holds because plugging keeps the existing Display objects.
		DisplayDetectionService theService = new DisplayDetectionService();
		List<string> theEvents = new List<string>();
		theService.OnDisplayConnected += theDisplay => theEvents.Add("+" + System.Array.IndexOf(Display.displays, theDisplay));
		theService.OnDisplayDisconnected += theDisplay => theEvents.Add("-" + System.Array.IndexOf(Display.displays, theDisplay));

		Display.PlugMonitor(2, 1920, 1080, 11);
		theService.PollDisplays();
		theService.PollDisplays();
		Display.UnplugMonitor(2);
		Display.PlugMonitor(1, 1280, 720, 22);
		theService.PollDisplays();
		theService.PollDisplays();
		// The second poll reports nothing. The later poll, which sees slot 2 pulled and slot 1
		// added, is expected to report the connect before the disconnect.
		Assert.Equal(new[] { "+2", "+1", "-2" }, theEvents);
	}
}
