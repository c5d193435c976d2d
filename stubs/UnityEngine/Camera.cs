// Stand-in for the Unity engine's Camera and RenderTexture: the settings the code reads and sets.
// Nothing is rendered.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		float? itsAspect;

		public int targetDisplay { get; set; }
		public RenderTexture targetTexture { get; set; }
		public bool allowHDR { get; set; } = true;
		public bool allowMSAA { get; set; } = true;

		// Until set, the aspect is that of what the camera renders into, as in the engine.
		public float aspect
		{
			get => itsAspect ?? (targetTexture != null
				? (float)targetTexture.width / targetTexture.height
				: (float)Screen.width / Screen.height);
			set => itsAspect = value;
		}

		public void ResetAspect()
		{
			itsAspect = null;
		}
	}

	public class RenderTexture : Object
	{
		public int width { get; }
		public int height { get; }
		public int depth { get; }

		public RenderTexture(int theWidth, int theHeight, int theDepth)
		{
			width = theWidth;
			height = theHeight;
			depth = theDepth;
		}
	}
}
