using UnityEngine;

public class MM_UnityCharacterDetail : MonoBehaviour
{

	// Use this for initialization
	void Start () {
	
	this.transform.GetComponent<UIWindow>().onWindowHided = OnWindowHided;
	}

	// Update is called once per frame
	void Update () {
	
	}

	void OnWindowHided()
	{
		// Hiding destroys this object, so the window cannot be shown again.
		Destroy (this.gameObject);
	}
}
