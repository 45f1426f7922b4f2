/*
 * Handles the first-time user name prompt: the player types a name or draws a random one from the
 * DefaultUserName game data, and RegisterUserID sends it to CoreManager. After sending, a
 * coroutine hides the input, shows a waiting circle, and waits until the register callback sets
 * _receivedResult or three seconds pass. It then closes everything and may start the lobby
 * tutorial. ShowPanel clears the flag so each attempt waits afresh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LobbyUserName : MonoBehaviour
{
    // -----------------------------------------------------------------------------------

    private GameObject          _panel;
    private GameObject          _background;
    private GameObject          _waitingCircle;

    private List<string>        _defaultUserNames;

    private TMP_InputField      _inputUserName;

    /// <summary>
    /// RegisterUserID sends this name; it is set by typing or by RandomizeUserID.
    /// </summary>
    private string              _name;

    // -----------------------------------------------------------------------------------

    private bool _receivedResult;

    // -----------------------------------------------------------------------------------

    private void Awake()
    {
        var tr = transform.Find("Panel");
        if( tr != null )
        {
            _panel = tr.gameObject;
        }
        tr = transform.Find("Background");
        if( tr != null )
        {
            _background = tr.gameObject;
        }
        // The waiting circle is a child of Background, so it can be visible only while Background
        // is active.
        tr = transform.Find("Background/Waiting Circle");
        if( tr != null )
        {
            _waitingCircle = tr.gameObject;
        }

        tr = transform.Find("Panel/Input");
        if( tr != null )
        {
            _inputUserName = tr.GetComponent<TMP_InputField>();
            if( _inputUserName != null )
            {
                // Picks the on-screen keyboard layout used for this field on touch devices.
                _inputUserName.keyboardType = TouchScreenKeyboardType.EmailAddress;
            }
        }

        InitializeDefaultUserName();
    }

    public void OnValueChanged(string str)
    {
        _name = str;
        if( _inputUserName != null )
        {
            // Writes the string back to the field so _name and the visible text match.
            _inputUserName.text = str;
        }
    }

    public void RegisterUserID()
    {
        // An empty or never-set name sends nothing and leaves the panel open.
        if( string.IsNullOrEmpty(_name) )
        {
            return;
        }

        // The callback only flags completion and marks registration; its text argument is not
        // used.
        CoreManager.Instance.RegisterInitialUserName(_name, OnEndRegister);
        CoreManager.Instance.SendAdBrixNewUserSession("NewUserSession");

        // If the callback has already run by the time the coroutine starts, its wait loop ends at
        // once.
        StartCoroutine( RegisterProcess() );
    }

    public void RandomizeUserID()
    {
        if( _defaultUserNames == null )
        {
            return;
        }

        // With int bounds, Random.Range excludes the upper bound, so idx runs from 0 to Count-1.
        var idx = Random.Range(0, _defaultUserNames.Count);
        var key = _defaultUserNames[idx];
        var data = new GameDataEditor.GDEDefaultUserNameData(key);
        if( data == null )
        {
            return;
        }
        _name = data.name;
        if( _inputUserName != null )
        {
            _inputUserName.text = _name;
        }
    }

    public void ShowPanel()
    {
        if( _panel != null )
        {
            _panel.SetActive(true);
        }
        if( _background != null )
        {
            _background.SetActive(true);
        }
        if( _waitingCircle != null )
        {
            _waitingCircle.SetActive(false);
        }
        // Clearing the flag here stops an earlier attempt's result from ending the next wait
        // early.
        _receivedResult = false;
    }

    // -----------------------------------------------------------------------------------

    private void InitializeDefaultUserName()
    {
        _defaultUserNames = new List<string>();
        // The out parameter fills _defaultUserNames with every key of the DefaultUserName schema;
        // RandomizeUserID draws from these keys.
        GameDataEditor.GDEDataManager.GetAllDataKeysBySchema("DefaultUserName", out _defaultUserNames);
    }

    private void HidePanel()
    {
        if( _panel != null )
        {
            _panel.SetActive(false);
        }
        if( _background != null )
        {
            _background.SetActive(false);
        }
        if( _waitingCircle != null )
        {
            _waitingCircle.SetActive(false);
        }
    }

    private void OnEndRegister(string text)
    {
        _receivedResult = true;
        // Marks the name as registered as soon as the callback arrives, whether or not the
        // coroutine is still waiting.
        CoreManager.Instance.MarkRegisteredUserName();
    }

    private IEnumerator RegisterProcess()
    {
        if( _panel != null )
        {
            _panel.SetActive(false);
        }
        if( _waitingCircle != null )
        {
            _waitingCircle.SetActive(true);
        }

        float timeElapsed = 0f;
        // Checks once per frame until the callback arrives or 3 seconds of scaled time pass. After
        // a timeout the panel still closes.
        while( !_receivedResult && timeElapsed < 3f )
        {
            timeElapsed += Time.deltaTime;
            yield return null;
        }

        HidePanel();

        var type = Common.UserBehaviourCheckType.Tutorial_Lobby_Ready;
        // The lobby tutorial is shown only if that behaviour is not yet marked done.
        if( !CoreManager.Instance.IsDoneUserBehaviour(type) )
        {
            UIManager.Instance.ShowTutorial(type, false, 0f);
        }
    }
}
