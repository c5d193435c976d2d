/*
 * Collects toast texts in itsMessages and logs each one; a message's text is used as it is or
 * looked up as a key in the localization table.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization.Settings;

/// <summary>
/// Shows toasts: the texts now shown, each also logged.
/// </summary>
public class TTGuiMessageSystem : KGFObject
{
	public List<string> itsMessages = new List<string>();

	/// <summary>
	/// Adds the message to the first registered message system, and does nothing when none is
	/// registered.
	/// </summary>
	public static void AddMessageStatic(TTGuiMessage theMessage, bool theIsError, string theSender)
	{
		KGFAccessor.GetObject<TTGuiMessageSystem>()?.AddMessage(theMessage);
	}

	public void AddMessage(TTGuiMessage theMessage)
	{
		string theText = theMessage.itsSkipLocalization
			? theMessage.itsMessage
			: LocalizationSettings.StringDatabase.GetLocalizedStringAsync("General Localization Table", theMessage.itsMessage).Result;
		itsMessages.Add(theText);
		Debug.Log($"[TTGuiMessageSystem] Toast: {theText}");
	}
}
