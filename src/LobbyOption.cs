using DarkTonic.MasterAudio;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The options (/Canvas/Lobby/Option). Under "Panel": "Sound/BGM" and "Sound/SFX" toggles (each a
/// Button with "Icon" and "Text"), "Control/Touch" and "Control/Joystick" (Buttons with "Check" on
/// the chosen one) and "Close Button"; "Background" dims the lobby behind it. Each change is saved
/// through CoreManager.
/// </summary>
public class LobbyOption : MonoBehaviour
{
    private GameObject      _panel       = null;
    private GameObject      _background  = null;
    private Image           _imgBGM      = null;
    private TextMeshProUGUI _txtBGM      = null;
    private Image           _imgSFX      = null;
    private TextMeshProUGUI _txtSFX      = null;
    private GameObject      _touchCheck  = null;
    private GameObject      _joystickCheck = null;

    /// <summary>
    /// A coupon entry is running (the back key waits). There is no coupon entry in this lobby, so
    /// it stays false.
    /// </summary>
    public bool CouponInProgress { get; private set; }

    private void Awake()
    {
        _panel         = GameLogicUtility.FindObject(transform, "Panel");
        _background    = GameLogicUtility.FindObject(transform, "Background");
        _touchCheck    = GameLogicUtility.FindObject(transform, "Panel/Control/Touch/Check");
        _joystickCheck = GameLogicUtility.FindObject(transform, "Panel/Control/Joystick/Check");

        Transform tr = transform.Find("Panel/Sound/BGM/Icon");
        _imgBGM = (tr != null) ? tr.GetComponent<Image>() : null;
        tr = transform.Find("Panel/Sound/BGM/Text");
        _txtBGM = (tr != null) ? tr.GetComponent<TextMeshProUGUI>() : null;
        tr = transform.Find("Panel/Sound/SFX/Icon");
        _imgSFX = (tr != null) ? tr.GetComponent<Image>() : null;
        tr = transform.Find("Panel/Sound/SFX/Text");
        _txtSFX = (tr != null) ? tr.GetComponent<TextMeshProUGUI>() : null;

        AddClick("Panel/Sound/BGM", ToggleBGM);
        AddClick("Panel/Sound/SFX", ToggleSFX);
        AddClick("Panel/Control/Touch", delegate { SelectControl(1); });
        AddClick("Panel/Control/Joystick", delegate { SelectControl(2); });
        AddClick("Panel/Close Button", HidePanel);
    }

    private void AddClick(string path, UnityAction onClick)
    {
        Transform tr = transform.Find(path);
        Button button = (tr != null) ? tr.GetComponent<Button>() : null;
        if (button != null)
        {
            button.onClick.AddListener(onClick);
        }
    }

    //---------------------------------------------------------------------------------------------------
    // Interface
    //---------------------------------------------------------------------------------------------------
    public bool IsOpenPanel()
    {
        return _panel != null && _panel.activeSelf;
    }

    public void ShowPanel()
    {
        if (_panel != null) _panel.SetActive(true);
        if (_background != null) _background.SetActive(true);

        UpdateSound();
        UpdateControl();
    }

    /// <summary>
    /// The back key closes the options.
    /// </summary>
    public void HidePanelAutomatically()
    {
        HidePanel();
    }

    //---------------------------------------------------------------------------------------------------
    // Inner
    //---------------------------------------------------------------------------------------------------
    private void HidePanel()
    {
        if (_panel != null) _panel.SetActive(false);
        if (_background != null) _background.SetActive(false);
    }

    private void ToggleBGM()
    {
        MasterAudio.PlaylistsMuted = !MasterAudio.PlaylistsMuted;
        CoreManager.Instance.SaveBGMOption(MasterAudio.PlaylistsMuted);
        UpdateSound();
    }

    private void ToggleSFX()
    {
        MasterAudio.MixerMuted = !MasterAudio.MixerMuted;
        CoreManager.Instance.SaveSFXOption(MasterAudio.MixerMuted);
        UpdateSound();
    }

    /// <summary>
    /// 1 = touch, 2 = joystick.
    /// </summary>
    private void SelectControl(int type)
    {
        CoreManager.Instance.SaveControlOption(type);
        UpdateControl();
    }

    /// <summary>
    /// The labels read "(name)\nOn" or "Off" and the icons follow, as in the pause menu.
    /// </summary>
    private void UpdateSound()
    {
        bool bgm_muted = MasterAudio.PlaylistsMuted;
        bool sfx_muted = MasterAudio.MixerMuted;

        if (_imgBGM != null) _imgBGM.sprite = bgm_muted ? ResourceManager.Instance.BGMOffSprite : ResourceManager.Instance.BGMOnSprite;
        if (_imgSFX != null) _imgSFX.sprite = sfx_muted ? ResourceManager.Instance.SFXOffSprite : ResourceManager.Instance.SFXOnSprite;
        if (_txtBGM != null) _txtBGM.SetText(ScriptLocalization.Lobby.option_sound_music + "\n" + (bgm_muted ? "Off" : "On"));
        if (_txtSFX != null) _txtSFX.SetText(ScriptLocalization.Lobby.option_sound_sfx + "\n" + (sfx_muted ? "Off" : "On"));
    }

    private void UpdateControl()
    {
        int type = CoreManager.Instance.ControlOptionType;
        if (_touchCheck != null) _touchCheck.SetActive(type == 1);
        if (_joystickCheck != null) _joystickCheck.SetActive(type != 1);
    }
}
