using System;
using UnityEngine.EventSystems;

/// <summary>
/// A button: raises EventReleased on pointer-up while interactable; a toggle button also turns
/// itself toggled.
/// </summary>
public class TTGuiButton : TTGuiControl, IPointerUpHandler
{
	public bool itsIsToggleButton;

	bool itsToggled;
	bool itsInteractable = true;

	public event Action<TTGuiButton, PointerEventData> EventReleased;

	public bool IsToggled => itsToggled;

	public void SetToggled(bool theToggled)
	{
		itsToggled = theToggled;
	}

	public void SetInteractable(bool theInteractable)
	{
		itsInteractable = theInteractable;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (!itsInteractable) return;
		if (itsIsToggleButton)
		{
			SetToggled(true);
		}
		EventReleased?.Invoke(this, eventData);
	}
}
