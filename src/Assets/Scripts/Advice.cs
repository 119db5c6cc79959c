/*
 * Waits three seconds after the scene starts, then loads the Login scene from a coroutine.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class Advice : MonoBehaviour {

	// Use this for initialization
	void Start () {
		StartCoroutine (Next ());
	}
	
	IEnumerator Next () {
		yield return new WaitForSeconds (3);
		SceneManager.LoadScene ("Login");
	}
}
