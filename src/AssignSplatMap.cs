/*
 * When a collider whose transform's grandparent is named Car enters this trigger, this texture
 * becomes the static splat map shared by every Wheel.
 */
using UnityEngine;

[System.Serializable]
public class AssignSplatMap : MonoBehaviour {
	public Texture2D splatMap;
	public virtual void OnTriggerEnter(Collider other) {
		Transform parent = other.gameObject.transform.parent;
		if (parent == null || parent.parent == null) return;
		if (parent.parent.name == "Car") 
			Wheel.splatMap = splatMap;
	}
}
