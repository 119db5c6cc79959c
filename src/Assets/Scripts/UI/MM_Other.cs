/*
 * A settings window with name change, logout, quit and an audio panel. Audio levels live in static
 * fields, so a new window opens with the last values, and each slider writes its static, its
 * percent label and, for music and effects, the engine volume. Closing from the audio panel
 * returns to the buttons and saves the levels, and closing from the buttons hides and destroys the
 * window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MM_Other : MonoBehaviour
{
    /// <summary>
    /// These are shared by every instance and are read in Start to place the sliders.
    /// </summary>
    public static float BGM, Effect, Voice;

    public GameObject GO_ButtonPanel, GO_AudioPanel;

    public Button bt_ChangeName, bt_SetAudio, bt_OutLogin, bt_Exit;
    public Slider sd_BGM, sd_Effect, sd_Voice;
    public Text tx_BGM, tx_Effect, tx_Voice;
    public Button bt_Close;

    /// <summary>
    /// This flag makes the close button act as a back button while the audio panel is open.
    /// </summary>
    bool IsSetAudio;

    void Start()
    {
        IsSetAudio = false;

        bt_ChangeName.onClick.AddListener(OnChangeNameClick);
        bt_SetAudio.onClick.AddListener(OnSetAudioClick);
        bt_OutLogin.onClick.AddListener(OnOutLoginClick);
        bt_Exit.onClick.AddListener(OnExitClick);

        sd_BGM.value = BGM;
        // The label shows the level truncated to a whole percent, for example 0.456 gives 45%.
        tx_BGM.text = ((int)(BGM * 100)).ToString() + "%";
        sd_Effect.value = Effect;
        tx_Effect.text = ((int)(Effect * 100)).ToString() + "%";
        sd_Voice.value = Voice;
        tx_Voice.text = ((int)(Voice * 100)).ToString() + "%";
        sd_BGM.onValueChanged.AddListener(OnBGMChange);
        sd_Effect.onValueChanged.AddListener(OnEffectChange);
        sd_Voice.onValueChanged.AddListener(OnVoiceChange);

        bt_Close.onClick.AddListener(OnCloseClick);

        GetComponent<UIWindow>().onWindowHided = OnWindowHided;
    }

    void OnChangeNameClick()
    {
        StartCoroutine(CreateInputName());
    }

    void OnSetAudioClick()
    {
        IsSetAudio = true;
        GO_ButtonPanel.SetActive(false);
        GO_AudioPanel.SetActive(true);
    }

    void OnOutLoginClick()
    {
        StartCoroutine(Asset.LoadAsset("LoginOrRegister", "GamePanel", MainMenu.GO_MainMenu));
    }

    void OnExitClick()
    {
        Application.Quit();
    }

    #region 声音设置

    void OnBGMChange(float v)
    {
        BGM = v;
        tx_BGM.text = ((int)(v * 100)).ToString() + "%";
        Asset.SetBGMVolume(v);
    }

    void OnEffectChange(float v)
    {
        Effect = v;
        tx_Effect.text = ((int)(v * 100)).ToString() + "%";

        Asset.SetEffectVolume(v);
    }

    void OnVoiceChange(float v)
    {
        Voice = v;
        tx_Voice.text = ((int)(v * 100)).ToString() + "%";
    }
    #endregion

    IEnumerator CreateInputName()
    {
        // The load is awaited first because the following lines read LastLoadGameObject, which
        // only holds the input window after the load.
        yield return StartCoroutine(Asset.LoadAsset("InputName", "GamePanel", null));
        Asset.LastLoadGameObject.GetComponent<UIWindow>().ShowWindow();
        Asset.LastLoadGameObject.GetComponent<InputName>().onInputNameEnd = OnInputNameEnd;
        Asset.LastLoadGameObject.GetComponent<InputName>().onInputNameCancel = OnInputNameCancel;
    }

    void OnInputNameEnd(string Name)
    {
        MainMenu.mainMenu.tx_PlayerName.text = Name;
    }

    void OnInputNameCancel()
    {

    }


    /// <summary>
    /// The levels are only written to PlayerPrefs when leaving the audio panel, and each stored
    /// value is the current level plus 5.
    /// </summary>
    void OnCloseClick()
    {
        if (IsSetAudio == true)
        {
            IsSetAudio = false;
            GO_ButtonPanel.SetActive(true);
            GO_AudioPanel.SetActive(false);
            //保存当前音频数值
            PlayerPrefs.SetFloat("AudioBGM", BGM + 5f);
            PlayerPrefs.SetFloat("AudioEffect", Effect + 5f);
            PlayerPrefs.SetFloat("AudioVoice", Voice + 5f);
        }
        else
        {
            GetComponent<UIWindow>().HideWindow();
        }
    }

    void OnWindowHided()
    {
        Destroy(this.gameObject);
    }
}
