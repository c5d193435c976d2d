/*
 * Runs a panel of codec toggle buttons whose choice is stored through TTGlobals and, for some
 * codecs, passed to the AVPro recorder. StartInternal fetches shared objects, wires a release
 * handler to each button, and shows the optional Hap and Animation buttons when they are assigned.
 * Each wired handler untoggles every other codec button, then stores its codec name. LoadSettings
 * reads that name back after Start and after each later re-enable, and toggles the matching
 * button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

public class TTGuiVideoCodecController : TTGuiControl
{
	[SerializeField] TTVideoRecorderAVPro itsAvProManager;
	TTGuiMenuManager itsMenuManager;
	TTData itsData;
	
	[Header("Button References")]
	public TTGuiButton itsButtonHeader;
	
	[Header("iOS | macOS | Windows")]
	public TTGuiButton itsButton_H264;
	public TTGuiButton itsButton_HEVC;
	
	[Header("macOS | Windows (bundled ffmpeg)")]
	public TTGuiButton itsButton_Hap;
	public TTGuiButton itsButton_Animation;
	
	[Header("macOS (AVPro HW) | Windows (bundled ffmpeg)")]
	[FormerlySerializedAs("itsButtonMacOS_ProRes422")]
	public TTGuiButton itsButton_ProRes422;
	[FormerlySerializedAs("itsButtonMacOS_ProRes4444")]
	public TTGuiButton itsButton_ProRes4444;
	
	/// <summary>
	/// Set true only at the end of LoadSettings, so OnEnable schedules a reload only after the
	/// first load from Start has run.
	/// </summary>
	bool _initialized = false;

	public override void StartInternal()
	{
		base.StartInternal();
		// Static event: removed again in OnDestroy.
		TTGlobals.EventLanguageChanged += HandleLanguageChanged;
		
		itsData = KGFAccessor.GetObject<TTData>();
		itsMenuManager = KGFAccessor.GetObject<TTGuiMenuManager>();

		itsButtonHeader.EventReleased += HandleButtonHeaderReleased;
		
		// H264 & HEVC
		itsButton_H264.EventReleased += HandleH264Released;
		itsButton_HEVC.EventReleased += HandleHEVCReleased;

		// ProRes 422 & 4444
		itsButton_ProRes422.gameObject.SetActive(true);
		itsButton_ProRes422.EventReleased += HandleProRes422Released;
		
		itsButton_ProRes4444.gameObject.SetActive(true);
		itsButton_ProRes4444.EventReleased += HandleProRes4444Released;
		
		// Hap
		if (itsButton_Hap != null)
		{
			// Hap is optional: only when assigned is it shown, made interactable and wired.
			itsButton_Hap.gameObject.SetActive(true);
			itsButton_Hap.SetInteractable(true);
			itsButton_Hap.EventReleased += HandleHapReleased;
		}
		
		// Animation
		if (itsButton_Animation != null)
		{
			itsButton_Animation.gameObject.SetActive(true);
			itsButton_Animation.SetInteractable(true);
			itsButton_Animation.EventReleased += HandleAnimationReleased;
		}		
	}

	void HandleLanguageChanged(SystemLanguage theLanguage)
	{
		
	}

	void OnDestroy()
	{
		TTGlobals.EventLanguageChanged -= HandleLanguageChanged;
	}

	void Start()
	{
		// Invoke finds the method by its name string, so renaming LoadSettings breaks this call
		// without a compile error; the load runs 0.1 seconds after Start.
		Invoke("LoadSettings", .1f);
	}

	void HandleButtonHeaderReleased(TTGuiButton theButton, PointerEventData theData)
	{
		itsMenuManager.OpenMenuCaptureSettings(true);
	}
	
	void HandleH264Released(TTGuiButton theButton, PointerEventData theData)
	{
		itsButton_HEVC.SetToggled(false);
		itsButton_ProRes422.SetToggled(false);
		itsButton_ProRes4444.SetToggled(false);
		if(itsButton_Hap != null) {itsButton_Hap.SetToggled(false);}
		if(itsButton_Animation != null) {itsButton_Animation.SetToggled(false);}

		// The stored string must match the literal that LoadSettings compares against, or the
		// choice is not restored.
		itsAvProManager.SetVideoCodec((int)TTVideoRecorderAVPro.Codec.H264);
		TTGlobals.SetSettingVideoCodec("H264");
	}
	
	void HandleHEVCReleased(TTGuiButton theButton, PointerEventData theData)
	{
		itsButton_H264.SetToggled(false);
		itsButton_ProRes422.SetToggled(false);
		itsButton_ProRes4444.SetToggled(false);
		if(itsButton_Hap != null) {itsButton_Hap.SetToggled(false);}
		if(itsButton_Animation != null) {itsButton_Animation.SetToggled(false);}

		itsAvProManager.SetVideoCodec((int)TTVideoRecorderAVPro.Codec.HEVC);
		TTGlobals.SetSettingVideoCodec("HEVC");
	}

	void HandleProRes422Released(TTGuiButton theButton, PointerEventData theData)
	{
		itsButton_H264.SetToggled(false);
		itsButton_HEVC.SetToggled(false);
		itsButton_ProRes4444.SetToggled(false);
		if(itsButton_Hap != null) {itsButton_Hap.SetToggled(false);}
		if(itsButton_Animation != null) {itsButton_Animation.SetToggled(false);}

		itsAvProManager.SetVideoCodec((int)TTVideoRecorderAVPro.Codec.ProRes422);
		TTGlobals.SetSettingVideoCodec("ProRes422");
	}
	
	void HandleProRes4444Released(TTGuiButton theButton, PointerEventData theData)
	{
		itsButton_H264.SetToggled(false);
		itsButton_HEVC.SetToggled(false);
		itsButton_ProRes422.SetToggled(false);
		if(itsButton_Hap != null) {itsButton_Hap.SetToggled(false);}
		if(itsButton_Animation != null) {itsButton_Animation.SetToggled(false);}

		itsAvProManager.SetVideoCodec((int)TTVideoRecorderAVPro.Codec.ProRes4444);
		TTGlobals.SetSettingVideoCodec("ProRes4444");
	}
	
	void HandleHapReleased(TTGuiButton theButton, PointerEventData theData)
	{
		itsButton_H264.SetToggled(false);
		itsButton_HEVC.SetToggled(false);
		itsButton_ProRes422.SetToggled(false);
		itsButton_ProRes4444.SetToggled(false);
		if(itsButton_Animation != null) {itsButton_Animation.SetToggled(false);}

		// Only the name is stored here; unlike the four handlers above, no codec is passed to
		// itsAvProManager.
		TTGlobals.SetSettingVideoCodec("Hap");
	}
	
	void HandleAnimationReleased(TTGuiButton theButton, PointerEventData theData)
	{
		itsButton_H264.SetToggled(false);
		itsButton_HEVC.SetToggled(false);
		itsButton_ProRes422.SetToggled(false);
		itsButton_ProRes4444.SetToggled(false);
		if(itsButton_Hap != null) {itsButton_Hap.SetToggled(false);}

		TTGlobals.SetSettingVideoCodec("Animation");
	}
	
	void HandleUncompressedReleased(TTGuiButton theButton, PointerEventData theData)
	{
		itsButton_H264.SetToggled(false);
		itsButton_HEVC.SetToggled(false);
		itsButton_ProRes422.SetToggled(false);
		itsButton_ProRes4444.SetToggled(false);
		if(itsButton_Hap != null) {itsButton_Hap.SetToggled(false);}
		
		itsAvProManager.SetVideoCodecPriority("AVI");
	}
	
	void LoadSettings()
	{
		string theCodec = TTGlobals.GetSettingVideoCodec();

		// Older stored names are mapped to current ones, e.g. "Lagarith Lossless Codec" becomes
		// "ProRes4444", which then toggles that button and sets the recorder. The mapped name is
		// not written back to TTGlobals.
		if(theCodec == "Lagarith" || theCodec == "Lagarith Lossless Codec")
		{
			theCodec = "ProRes4444";
		}
		else if(theCodec == "MJPEG Compressor")
		{
			theCodec = "H264";
		}

		// A name that matches no branch toggles no button and leaves the recorder's codec
		// unchanged, but _initialized is still set.
		if(theCodec == "H264")
		{
			HandleLoadedButton(itsButton_H264);
			itsAvProManager.SetVideoCodec((int)TTVideoRecorderAVPro.Codec.H264);
		}
		else if(theCodec == "HEVC")
		{
			HandleLoadedButton(itsButton_HEVC);
			itsAvProManager.SetVideoCodec((int)TTVideoRecorderAVPro.Codec.HEVC);
		}
		else if(theCodec == "ProRes422")
		{
			HandleLoadedButton(itsButton_ProRes422);
			itsAvProManager.SetVideoCodec((int)TTVideoRecorderAVPro.Codec.ProRes422);
		}
		else if(theCodec == "ProRes4444")
		{
			HandleLoadedButton(itsButton_ProRes4444);		
			itsAvProManager.SetVideoCodec((int)TTVideoRecorderAVPro.Codec.ProRes4444);
		}
		else if(theCodec == "Hap")
		{
			// Hap and Animation only toggle their button when it is assigned, and pass nothing to
			// the recorder.
			if(itsButton_Hap != null)
			{
				HandleLoadedButton(itsButton_Hap);		
			}
		}
		else if(theCodec == "Animation")
		{
			if(itsButton_Animation != null)
			{
				HandleLoadedButton(itsButton_Animation);		
			}
		}

		_initialized = true;
	}
	
	/// <summary>
	/// Only turns the given button on; the other buttons keep whatever toggle state they already
	/// had.
	/// </summary>
	void HandleLoadedButton(TTGuiButton button)
	{
		button.SetToggled(true);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if(_initialized)
		{
			// The reload uses the same 0.1 second delay as Start. Before the first load this is
			// skipped, so enabling does not add a second load to the one Start already scheduled.
			Invoke("LoadSettings", 0.1f);
		}
	}
}
