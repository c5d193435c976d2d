/*
 * Tests of the recording-codec panel, driven as a user would drive it. Each test starts
 * TTController, finds the panel and the recorder by GameObject name, and presses buttons by
 * calling OnPointerUp directly. It then compares the toggled buttons, the recorder's codec and the
 * stored codec setting. A codec written through TTGlobals before Start acts as the saved choice,
 * and PlayerLoop.Run gives later frames time to apply it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// The recording-codec panel's jobs, through the panel that TTController builds.
/// </summary>
public class CodecJobTests : StageTest
{
	/// <summary>
	/// GameObject.Find returns only active objects, so this works only while the panel is shown.
	/// </summary>
	static TTGuiVideoCodecController Panel => GameObject.Find("VideoCodecPanel").GetComponent<TTGuiVideoCodecController>();

	static TTVideoRecorderAVPro Recorder => GameObject.Find("TTVideoRecorderAVPro").GetComponent<TTVideoRecorderAVPro>();

	static string Toggled()
	{
		TTGuiVideoCodecController thePanel = Panel;
		TTGuiButton[] theButtons = { thePanel.itsButton_H264, thePanel.itsButton_HEVC, thePanel.itsButton_Hap, thePanel.itsButton_Animation, thePanel.itsButton_ProRes422, thePanel.itsButton_ProRes4444 };
		return string.Join(",", theButtons.Where(theButton => theButton.IsToggled).Select(theButton => theButton.name));
	}

	/// <summary>
	/// Press("Header") looks for an active object named "ButtonHeader"; an empty PointerEventData
	/// is enough to trigger the button.
	/// </summary>
	static void Press(string theButton)
	{
		GameObject.Find("Button" + theButton).GetComponent<TTGuiButton>().OnPointerUp(new PointerEventData());
	}

	[Fact]
	public void PressedCodecAloneIsToggledAndStored()
	{
		Start();
		// 0.2 s at the 0.02 s step is 10 frames, run before the first press.
		PlayerLoop.Run(0.2f);
		Press("HEVC");
		Assert.Equal("ButtonHEVC", Toggled());
		Assert.Equal(TTVideoRecorderAVPro.Codec.HEVC, Recorder.itsVideoCodec);
		Assert.Equal("HEVC", TTGlobals.GetSettingVideoCodec());

		Press("Hap");
		Assert.Equal("ButtonHap", Toggled());
		// After pressing Hap, the toggle and the stored setting are expected to follow, but the
		// recorder is expected to keep HEVC.
		Assert.Equal(TTVideoRecorderAVPro.Codec.HEVC, Recorder.itsVideoCodec);
		Assert.Equal("Hap", TTGlobals.GetSettingVideoCodec());
	}

	[Fact]
	public void SavedCodecIsRestoredAfterStartAndWhenShownAgain()
	{
		TTGlobals.SetSettingVideoCodec("ProRes422");
		Start();
		// After Start's single frame nothing is toggled yet; the saved codec is expected only
		// after the next 5 frames.
		Assert.Equal("", Toggled());
		PlayerLoop.Run(0.1f);
		Assert.Equal("ButtonProRes422", Toggled());
		Assert.Equal(TTVideoRecorderAVPro.Codec.ProRes422, Recorder.itsVideoCodec);

		// The object is kept here because Find cannot reach the panel once it is inactive.
		GameObject thePanelObject = Panel.gameObject;
		thePanelObject.SetActive(false);
		TTGlobals.SetSettingVideoCodec("HEVC");
		// Reactivating sends OnEnable again but not Awake, so the codec changed while hidden is
		// expected to be picked up on showing.
		thePanelObject.SetActive(true);
		PlayerLoop.Run(0.1f);
		Assert.Equal(TTVideoRecorderAVPro.Codec.HEVC, Recorder.itsVideoCodec);
	}

	[Fact]
	public void OldCodecNamesAreMappedAndUnknownOnesToggleNothing()
	{
		foreach ((string theSaved, string theToggled) in new[] {
			("Lagarith", "ButtonProRes4444"), ("Lagarith Lossless Codec", "ButtonProRes4444"),
			("MJPEG Compressor", "ButtonH264"), ("Cinepak", "") })
		{
			// Reset ends the previous round's objects, so each saved name meets a freshly built
			// TTController. "Cinepak" is expected to toggle no button at all.
			PlayerLoop.Reset();
			TTGlobals.SetSettingVideoCodec(theSaved);
			Start();
			PlayerLoop.Run(0.2f);
			Assert.Equal(theToggled, Toggled());
		}
	}

	[Fact]
	public void HeaderOpensTheCaptureSettingsMenu()
	{
		Start();
		Press("Header");
		Assert.True(KGFAccessor.GetObject<TTGuiMenuManager>().itsMenuCaptureSettings.activeSelf);
	}
}
