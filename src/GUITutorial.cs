using System.Collections;
using Common;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorial overlay (/Canvas/Tutorial). ShowTutorial waits the delay, then shows "Panel" with
/// its page for the type (the child of Panel named after the type), pausing the game when asked,
/// until the player taps the panel; the behaviour is then marked done in CoreManager. The in-game
/// UI tutorial follows the steering one.
/// </summary>
public class GUITutorial : MonoBehaviour
{
    private GameObject _panel = null;

    private bool                   _inProgress  = false;
    private bool                   _paused      = false;
    private UserBehaviourCheckType _currentType = UserBehaviourCheckType.Tutorial_Lobby_Ready;

    private void Awake()
    {
        Transform tr = transform.Find("Panel");
        if (tr == null)
        {
            return;
        }

        _panel = tr.gameObject;
        _panel.SetActive(false);

        Button button = tr.GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(OnClickPanel);
        }
    }

    //---------------------------------------------------------------------------------------------------
    // Interface
    //---------------------------------------------------------------------------------------------------
    /// <summary>
    /// Ignored while another tutorial is in progress.
    /// </summary>
    public void ShowTutorial(UserBehaviourCheckType type, bool use_pause, float delay_time)
    {
        if (_inProgress)
        {
            return;
        }

        _inProgress = true;
        _currentType = type;
        StartCoroutine(ShowProcess(use_pause, delay_time));
    }

    /// <summary>
    /// True from ShowTutorial until the tutorial's panel is tapped.
    /// </summary>
    public bool IsTutorialInProgress()
    {
        return _inProgress;
    }

    //---------------------------------------------------------------------------------------------------
    // Inner
    //---------------------------------------------------------------------------------------------------
    private IEnumerator ShowProcess(bool use_pause, float delay_time)
    {
        if (delay_time > 0f)
        {
            yield return new WaitForSeconds(delay_time);
        }

        if (use_pause)
        {
            _paused = true;
            Time.timeScale = 0f;
        }

        if (_panel == null)
        {
            Complete();
            yield break;
        }

        for (int i = 0; i < _panel.transform.childCount; ++i)
        {
            GameObject page = _panel.transform.GetChild(i).gameObject;
            page.SetActive(page.name == _currentType.ToString());
        }
        _panel.SetActive(true);
    }

    private void OnClickPanel()
    {
        if (!_inProgress)
        {
            return;
        }

        Complete();
    }

    private void Complete()
    {
        if (_panel != null)
        {
            _panel.SetActive(false);
        }

        if (_paused)
        {
            _paused = false;
            Time.timeScale = 1f;
        }

        _inProgress = false;
        CoreManager.Instance.CompleteUserBehaviour(_currentType);

        UserBehaviourCheckType next = UserBehaviourCheckType.Tutorial_Ingame_UI;
        if (_currentType == UserBehaviourCheckType.Tutorial_Ingame_Steering && !CoreManager.Instance.IsDoneUserBehaviour(next))
        {
            ShowTutorial(next, false, 0f);
        }
    }
}
