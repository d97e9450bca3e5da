/*
 * Keeps the first instance across scene loads and destroys any later copy at once.
 */
using UnityEngine;

public class ManagerManager : MonoBehaviour {
	public static ManagerManager _;
	
	void Awake () {
		if(_==null)
		{
			DontDestroyOnLoad(gameObject);
			_=this;
		}
		else
		{
			DestroyImmediate(gameObject);
		}
	}
}
