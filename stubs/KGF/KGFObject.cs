// Stand-in for the KGF framework's KGFObject: Awake registers the object with KGFAccessor and
// calls the protected virtual KGFAwake().
using UnityEngine;

public class KGFObject : MonoBehaviour
{
	void Awake()
	{
		KGFAccessor.AddObject(this);
		KGFAwake();
	}

	protected virtual void KGFAwake()
	{
	}
}
