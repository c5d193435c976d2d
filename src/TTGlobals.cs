using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The program's settings, kept in PlayerPrefs under each setting's name. Setting a value notifies
/// the subscribers of the group that holds the setting.
/// </summary>
public static class TTGlobals
{
	public class SettingsGroup
	{
		readonly TTSetting[] itsSettings;
		readonly List<KeyValuePair<Action<TTSetting>, TTSetting[]>> itsSubscribers = new List<KeyValuePair<Action<TTSetting>, TTSetting[]>>();

		public SettingsGroup(params TTSetting[] theSettings)
		{
			itsSettings = theSettings;
		}

		/// <summary>
		/// The handler is called for every setting of the group, or only for the given ones.
		/// </summary>
		public void Subscribe(Action<TTSetting> theHandler, params TTSetting[] theOnly)
		{
			itsSubscribers.Add(new KeyValuePair<Action<TTSetting>, TTSetting[]>(theHandler, theOnly));
		}

		public void Unsubscribe(Action<TTSetting> theHandler)
		{
			itsSubscribers.RemoveAll(theSubscriber => theSubscriber.Key == theHandler);
		}

		internal void Notify(TTSetting theSetting)
		{
			if (Array.IndexOf(itsSettings, theSetting) < 0) return;
			foreach (KeyValuePair<Action<TTSetting>, TTSetting[]> theSubscriber in itsSubscribers.ToArray())
			{
				if (theSubscriber.Value.Length == 0 || Array.IndexOf(theSubscriber.Value, theSetting) >= 0)
				{
					theSubscriber.Key(theSetting);
				}
			}
		}
	}

	public static readonly SettingsGroup Display = new SettingsGroup(TTSetting.DemoMode, TTSetting.ExternalDisplayMode, TTSetting.ExternalDisplayIdentity);
	public static readonly SettingsGroup Graphics = new SettingsGroup(TTSetting.CanvasResolution, TTSetting.CanvasResolutionAuto, TTSetting.CanvasAspect);

	public static event Action<SystemLanguage> EventLanguageChanged;

	public static T GetSetting<T>(TTSetting theSetting, T theDefault)
	{
		string theKey = theSetting.ToString();
		if (!PlayerPrefs.HasKey(theKey)) return theDefault;
		return (T)Convert.ChangeType(PlayerPrefs.GetString(theKey), typeof(T), CultureInfo.InvariantCulture);
	}

	public static void SetSetting<T>(TTSetting theSetting, T theValue)
	{
		PlayerPrefs.SetString(theSetting.ToString(), Convert.ToString(theValue, CultureInfo.InvariantCulture));
		PlayerPrefs.Save();
		Display.Notify(theSetting);
		Graphics.Notify(theSetting);
	}

	// 0 = Auto, -1 = Off, 1..n = the pinned Unity display index.
	public static int GetSettingExternalDisplayMode() => GetSetting(TTSetting.ExternalDisplayMode, 0);
	public static void SetSettingExternalDisplayMode(int theMode) => SetSetting(TTSetting.ExternalDisplayMode, theMode);

	public static string GetSettingExternalDisplayIdentity() => GetSetting(TTSetting.ExternalDisplayIdentity, "");
	public static void SetSettingExternalDisplayIdentity(string theIdentity) => SetSetting(TTSetting.ExternalDisplayIdentity, theIdentity);

	// The canvas resolution is the canvas height in pixels; the aspect is width over height.
	public static int GetSettingCanvasResolution() => GetSetting(TTSetting.CanvasResolution, 1080);
	public static void SetSettingCanvasResolution(int theResolution) => SetSetting(TTSetting.CanvasResolution, theResolution);

	public static float GetSettingCanvasAspect() => GetSetting(TTSetting.CanvasAspect, 16f / 9f);
	public static void SetSettingCanvasAspect(float theAspect) => SetSetting(TTSetting.CanvasAspect, theAspect);

	public static void SetSettingCanvas(int theResolution, float theAspect)
	{
		SetSettingCanvasResolution(theResolution);
		SetSettingCanvasAspect(theAspect);
	}

	public static string GetSettingVideoCodec() => GetSetting(TTSetting.VideoCodec, "H264");
	public static void SetSettingVideoCodec(string theCodec) => SetSetting(TTSetting.VideoCodec, theCodec);

	/// <summary>
	/// The canvas size for auto mode: that of the first bound external display, else that of the
	/// main display.
	/// </summary>
	public static Vector2 CalculateAutoCanvasResolution()
	{
		List<DisplayBinding> theBindings = Locator.Resolve<IDisplayManager>()?.GetDisplayBindings();
		if (theBindings != null && theBindings.Count > 0)
		{
			return new Vector2(theBindings[0].Width, theBindings[0].Height);
		}
		return new Vector2(UnityEngine.Display.main.systemWidth, UnityEngine.Display.main.systemHeight);
	}
}
