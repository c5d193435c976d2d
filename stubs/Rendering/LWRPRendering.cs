// Stand-ins for the render pipeline pieces the display manager uses. Nothing is drawn:
// RenderTextureManager publishes a new camera target of the canvas size each time the canvas
// resolution or aspect setting changes; DisplayBlitRenderFeature records the cameras whose blit
// pass is off; MacExternalDisplayPresenter counts the frames it presents to an OS display.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tagtool.LWRPRendering
{
	public static class RenderTextureManager
	{
		public static RenderTexture CameraTarget { get; private set; }
		public static event Action<RenderTexture> OnOpaqueTextureCreated;

		static RenderTextureManager()
		{
			TTGlobals.Graphics.Subscribe(HandleCanvasChanged, TTSetting.CanvasResolution, TTSetting.CanvasAspect);
		}

		static void HandleCanvasChanged(TTSetting theSetting)
		{
			int theHeight = TTGlobals.GetSettingCanvasResolution();
			CameraTarget = new RenderTexture(Mathf.RoundToInt(theHeight * TTGlobals.GetSettingCanvasAspect()), theHeight, 24);
			OnOpaqueTextureCreated?.Invoke(CameraTarget);
		}
	}

	public static class DisplayBlitRenderFeature
	{
		public static readonly HashSet<Camera> itsBlitDisabledCameras = new HashSet<Camera>();

		public static void SetCameraBlitEnabled(Camera theCamera, bool theEnabled)
		{
			if (theEnabled)
			{
				itsBlitDisabledCameras.Remove(theCamera);
			}
			else
			{
				itsBlitDisabledCameras.Add(theCamera);
			}
		}
	}

	public sealed class MacExternalDisplayPresenter : IDisposable
	{
		// Stand-in-only: the presenters not yet disposed, so a host can show them.
		public static readonly List<MacExternalDisplayPresenter> Alive = new List<MacExternalDisplayPresenter>();

		public uint CGDisplayID { get; }
		public bool IsAlive { get; private set; } = true;
		public int FramesPresented { get; private set; }

		public MacExternalDisplayPresenter(uint theDisplayID)
		{
			CGDisplayID = theDisplayID;
			Alive.Add(this);
		}

		public void PresentFrame()
		{
			FramesPresented++;
		}

		public void Dispose()
		{
			IsAlive = false;
			Alive.Remove(this);
		}
	}
}
