/// <summary>
/// Names of the settings; each name is also its key in PlayerPrefs.
/// </summary>
public enum TTSetting
{
	DemoMode,
	ExternalDisplayMode,
	ExternalDisplayIdentity,
	CanvasResolution,
	CanvasResolutionAuto,
	CanvasAspect,
	VideoCodec
}
