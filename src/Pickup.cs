/*
 * Base for triggered collectibles. SetCreator stores the WorldCreator and turns the renderer and
 * collider back on.
 */
using UnityEngine;

public abstract class Pickup : MonoBehaviour {

	public MeshRenderer meshRenderer;
	public SphereCollider sphereCollider;

	protected WorldCreator creator;

	public abstract void PickUp();

	protected abstract void Disable();

	public void SetCreator(WorldCreator creator) {
		this.creator = creator;
		meshRenderer.enabled = true;
		sphereCollider.enabled = true;
	}
}
