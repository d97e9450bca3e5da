/*
 * Restarts this object's "buttonPress" tween on pointer down, and does nothing on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class MenuButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	public void OnPointerDown(PointerEventData ped)
	{
		transform.GetComponent<DOTweenAnimation> ().DORestartById ("buttonPress");
	}

	public void OnPointerUp(PointerEventData ped)
	{
	}

}
