/*
 * Keeps the viewport camera and an ordered list of viewports, raising an event when one is added
 * or removed; the first in the list counts as the main viewport.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene graph: its viewport camera and its viewports. The first viewport, created at start,
/// is the main one.
/// </summary>
public class TTSceneGraph : KGFObject, ISceneGraphCameraManager, IViewportManager
{
	public Camera itsViewportCamera;
	public List<TTSceneGraphViewport> itsViewports = new List<TTSceneGraphViewport>();

	public event Action<TTSceneGraphViewport> OnViewportCreated;
	public event Action<TTSceneGraphViewport> OnViewportDestroy;

	protected override void KGFAwake()
	{
		base.KGFAwake();
		// Created in Awake, so "Main" sits at index 0 before any later viewport.
		CreateViewport("Main");
	}

	public bool ViewportCameraActive() => itsViewportCamera.enabled;

	public void SetViewportCameraActive(bool theActive)
	{
		itsViewportCamera.enabled = theActive;
	}

	/// <summary>
	/// Returns null once every viewport has been destroyed.
	/// </summary>
	public TTSceneGraphViewport GetMainViewport() => itsViewports.Count > 0 ? itsViewports[0] : null;

	public TTSceneGraphViewport CreateViewport(string theName)
	{
		TTSceneGraphViewport theViewport = new TTSceneGraphViewport { itsName = theName };
		itsViewports.Add(theViewport);
		OnViewportCreated?.Invoke(theViewport);
		return theViewport;
	}

	public void DestroyViewport(TTSceneGraphViewport theViewport)
	{
		// Destroying a viewport that is not in the list, or destroying one twice, raises no event.
		if (itsViewports.Remove(theViewport))
		{
			OnViewportDestroy?.Invoke(theViewport);
		}
	}
}
