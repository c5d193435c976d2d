using UnityEngine;

/// <summary>
/// The video recorder: keeps the codec for the next recording.
/// </summary>
public class TTVideoRecorderAVPro : MonoBehaviour
{
	public enum Codec { H264, HEVC, ProRes422, ProRes4444 }

	public Codec itsVideoCodec = Codec.H264;
	public string itsVideoCodecPriority = "";

	public void SetVideoCodec(int theCodec)
	{
		itsVideoCodec = (Codec)theCodec;
		Debug.Log($"[TTVideoRecorderAVPro] Video codec set to {itsVideoCodec}");
	}

	public void SetVideoCodecPriority(string theCodecName)
	{
		itsVideoCodecPriority = theCodecName;
		Debug.Log($"[TTVideoRecorderAVPro] Video codec priority set to {theCodecName}");
	}
}
