using System;
using UnityEngine;

/// <summary>
/// The network client; raises EventJoinedSession when a session is joined.
/// </summary>
public class TTNetworkClient : KGFObject, INetwork
{
	public event Action EventJoinedSession;

	public void JoinSession()
	{
		Debug.Log("[TTNetworkClient] Joined session");
		EventJoinedSession?.Invoke();
	}
}
