using UnityEngine;

/// <summary>
/// Base of the GUI controls: Awake hands on to StartInternal, which each control overrides to wire
/// itself up.
/// </summary>
public class TTGuiControl : MonoBehaviour
{
	void Awake()
	{
		StartInternal();
	}

	public virtual void StartInternal()
	{
	}

	protected virtual void OnEnable()
	{
	}
}
