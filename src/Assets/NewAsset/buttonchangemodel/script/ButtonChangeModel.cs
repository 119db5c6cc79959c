/*
 * GUITexture button that calls LAppLive2DManager.Instance.ChangeModel: on Android and iOS when a
 * touch begins over it, and elsewhere on mouse down.
 */
using UnityEngine;

public class ButtonChangeModel : MonoBehaviour {
	void Awake(){
		// The square side is one fourteenth of the screen height, using integer division; 1080
		// gives 77 pixels.
		var dpi = Screen.height/14;
		Rect newPos = new Rect(0, 0, dpi, dpi);
		GetComponent<GUITexture>().pixelInset = newPos;
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		    if (Application.platform == RuntimePlatform.Android||
			Application.platform == RuntimePlatform.IPhonePlayer){
			foreach (Touch touch in Input.touches){
				if (GetComponent<GUITexture>().HitTest(touch.position,Camera.main) == true)
				{
					// Only the Began phase counts, so a held touch switches the model once.
					if(touch.phase == TouchPhase.Began){
						LAppLive2DManager.Instance.ChangeModel();
					}
				}
			}
		}
	}

	void OnMouseDown(){
		if(Application.platform!=RuntimePlatform.Android
			&& Application.platform!=RuntimePlatform.IPhonePlayer){
			LAppLive2DManager.Instance.ChangeModel();
		}
	}
}
