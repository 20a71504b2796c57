using UnityEngine;

/// <summary>
/// Keeps the other player's car in step: the owner's copy writes its rigidbody state each
/// network update, the remote copy (where this is enabled) takes the received velocities at once
/// and eases its pose toward the received one, carried forward by the received velocity.
/// </summary>
[System.Serializable]
public class NetworkRigidbody : MonoBehaviour
{
	public float smoothing = 10;
	private Vector3 syncPosition;
	private Quaternion syncRotation;
	private Vector3 syncVelocity;
	private bool received;

	public virtual void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		Rigidbody body = GetComponent<Rigidbody>();
		Vector3 position = transform.position;
		Quaternion rotation = transform.rotation;
		Vector3 velocity = body.velocity;
		Vector3 angularVelocity = body.angularVelocity;
		stream.Serialize(ref position);
		stream.Serialize(ref rotation);
		stream.Serialize(ref velocity);
		stream.Serialize(ref angularVelocity);
		if (stream.isReading)
		{
			syncPosition = position;
			syncRotation = rotation;
			syncVelocity = velocity;
			body.velocity = velocity;
			body.angularVelocity = angularVelocity;
			received = true;
		}
	}

	public virtual void Update()
	{
		if (!received) return;
		syncPosition += syncVelocity * Time.deltaTime;
		transform.position = Vector3.Lerp(transform.position, syncPosition, Time.deltaTime * smoothing);
		transform.rotation = Quaternion.Slerp(transform.rotation, syncRotation, Time.deltaTime * smoothing);
	}
}
