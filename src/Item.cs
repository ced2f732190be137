/*
 * Plain data for inventory items: an offset transform that can be built from vectors or from seven
 * floats, and a record of an item's scene element, object, pickup time and original transform.
 */
using UnityEngine;

[System.Serializable]
public struct ItemTransformOffset {

	public Vector3 position;
	public Quaternion rotation;
	public Vector3 scale;

	public ItemTransformOffset(Vector3 position, Quaternion rotation, Vector3 scale){

		this.position = position;
		this.rotation = rotation;
		this.scale = scale;
	}

	/// <summary>
	/// The rotation values are Euler angles in degrees, and s gives a uniform scale, e.g. 2 gives
	/// (2, 2, 2).
	/// </summary>
	public ItemTransformOffset(float x, float y, float z, float rx, float ry, float rz, float s){

		this.position = new Vector3(x, y, z);
		this.rotation = Quaternion.Euler(rx, ry, rz);
		this.scale = new Vector3(s, s, s);
	}
}

public class Item {

	public Element sceneItem;
	public GameObject gameObject;
	public float pickupTimestamp;
	public BoundingSphere boundingSphere;
	public Vector3 originalPosition;
	public Quaternion originalRotation;
	public Vector3 originalScale;
	public int itemId = -1;
}
