using UnityEngine;

/// <summary>
/// Opens and closes the menus.
/// </summary>
public class TTGuiMenuManager : KGFObject
{
	public GameObject itsMenuCaptureSettings;

	public void OpenMenuCaptureSettings(bool theOpen)
	{
		itsMenuCaptureSettings.SetActive(theOpen);
	}
}
