using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization.Settings;

/// <summary>
/// Shows toasts: the texts now shown, each also logged.
/// </summary>
public class TTGuiMessageSystem : KGFObject
{
	public List<string> itsMessages = new List<string>();

	public static void AddMessageStatic(TTGuiMessage theMessage, bool theIsError, string theSender)
	{
		KGFAccessor.GetObject<TTGuiMessageSystem>()?.AddMessage(theMessage, theIsError, theSender);
	}

	public void AddMessage(TTGuiMessage theMessage, bool theIsError, string theSender)
	{
		string theText = theMessage.itsSkipLocalization
			? theMessage.itsMessage
			: LocalizationSettings.StringDatabase.GetLocalizedStringAsync("General Localization Table", theMessage.itsMessage).Result;
		itsMessages.Add(theText);
		string theLine = $"[TTGuiMessageSystem] Toast{(string.IsNullOrEmpty(theSender) ? "" : " from " + theSender)}: {theText}";
		if (theIsError)
		{
			Debug.LogError(theLine);
		}
		else
		{
			Debug.Log(theLine);
		}
	}
}
