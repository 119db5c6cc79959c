/*
 * On Start, sets shared startup state once (post header, cache cap, new player data, background
 * handle, logging off); each left click then plays the sound.
 */
using UnityEngine;

public class GameInitialize : MonoBehaviour {
    public AudioSource audioSource;
    public static GameObject SGO_GameBackground;
    public GameObject GameBackground;
    void Start() {
        WWWPost.header["Content-Type"] = "application/yks";
        // The cap is 1024 * 1024 * 450 bytes, which is 450 MiB.
        Caching.maximumAvailableDiskSpace = 1024 * 1024 * 450;
        Asset.gamePlayerData = new GamePlayerData();
        Screen.sleepTimeout = -1;
        SGO_GameBackground = GameBackground;
        Debug.logger.logEnabled=false;
    }

    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            audioSource.Play();
        }
    }
}
