/*
 * Drives the game's screen-space and 3D-canvas UI as a single scene component. It finds lobby
 * panels, in-game widgets, overlays and a black fade screen by hierarchy path during Awake and
 * Start, then reacts to events that EventManager delivers to the OnEvent overloads. Lobby
 * navigation runs through coroutines that share the _onMenuMove flag, so only one menu switch runs
 * at a time. Each switch exits the current LobbyMenu, queues a menu-change event, waits for the
 * base camp room change and then enters the next menu. Game start, game over, revival and
 * return-to-lobby events fade the black screen, swap the lobby root for the in-game root and send
 * start or end calls to the registered in-game GUI entries. Money, viewer and floating-number
 * effects are pooled objects taken from ObjectPoolManager and parented under the particle rect or
 * the 3D canvas.
 */
using DarkTonic.MasterAudio;
using GameDataEditor;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Common;
using System.Text;
using TMPro;

public class UIManager : MonoBehaviour
{
    // Canvas
    private Transform _trCanvas = null;
    /// <summary>
    /// Returns null when no root named Canvas was found in Awake, or when its transform is not a
    /// RectTransform, because the as cast yields null rather than throwing.
    /// </summary>
    public RectTransform RttrCanvas
    {
        get{
            return _trCanvas as RectTransform;
        }
    }
    /// <summary>
    /// Transform of the root object named Canvas 3D. Health bars, floating viewer and skill
    /// increments, the reversing icon and the invincible mark are placed under it.
    /// </summary>
    private Transform _trCanvas3D = null;
    public Transform TransformCanvas3D
    {
        get{
            return _trCanvas3D;
        }
    }
    public RectTransform RttrCanvas3D
    {
        get{
            return _trCanvas3D as RectTransform;
        }
    }
    
    // Modal panel
    private GUIModalDialogue _ctrlModalPanel = null;
    
    // Tutorial component
    private GUITutorial _ctrlTutorial = null;

    // Lobby objects
    private GameObject _lobby           = null;
    /// <summary>
    /// Lobby controllers are filled in by InitializeLobbyGUI and InitializeDeliveryGUI from
    /// children of Canvas/Lobby. Any that are missing stay null, so the code here checks them
    /// before use, and the menu-move coroutines stop early when their target controller is null.
    /// </summary>
    private LobbyBroadcasting _ctrlLobbyBroadcasting = null;
    private LobbyDelivery _ctrlLobbyDelivery         = null;
    private LobbyGarage _ctrlLobbyGarage             = null;
    private LobbyMainMenu _ctrlLobbyMainMenu         = null;
    private LobbyOption _ctrlLobbyOption             = null;
    private LobbyPlatform _ctrlLobbyPlatform         = null;
    private LobbyStatus _ctrlLobbyStatus             = null;
    private LobbyDailyMission _ctrlLobbyDailyMission = null;
    private LobbyShop _ctrlLobbyShop                 = null;
    private LobbyUserName _ctrlLobbyUserName         = null;
    private LobbyVehicleInformation _ctrlLobbyVehicleInfo = null;
    private LobbyVehicleShop _ctrlLobbyVehicleShop   = null;

    // Lobby delivery
    private GameObject _lobbyDeliveryVehicleBubble = null;
   
    // In game GUI
    private Dictionary<InGameGUIType, InGameGUIInfo> _ingameGUI = null;

    /// <summary>
    /// Result and first-game-over panels and their controllers. InitializeInGameGUI hides both, and
    /// they are switched on only by GameOverProcess and by the first-game-over event.
    /// </summary>
    private InGameFirstGameOver _ctrlIngameFirstGameOver = null;
    private InGameResult _ctrlIngameResult = null;
    private GameObject _ingame = null;
    private GameObject _ingameResult = null;
    private GameObject _ingameFirstGameOver = null;
    private GameObject _reversingIcon = null;
    private GameObject _invincibleMark = null;
    
    // Input
    private GameObject _input = null;
    /// <summary>
    /// Touch and joystick roots under Canvas/Input. ShowControl activates one of them according to
    /// CoreManager.ControlOptionType.
    /// </summary>
    private GameObject _inputTouch = null;
    private GameObject _inputJoystick = null;
    
    // Top bar
    private GameObject _ingameTopBar = null;
    
    // Skill button
    private GameObject _skillButton = null;
    
    // Black Screen
    private GameObject _blackScreen      = null;
    
    // In Game Pause Overlay
    private GameObject _pauseScreen = null;
    
    // Damaged Outline
    private GameObject _lowDamagedOutline    = null;
    /// <summary>
    /// The low and high outlines flash briefly after a hit in DamagedOutlineProcess. The danger
    /// outline stays on, animated by its ImageColorChanger, while health is at or below 30.
    /// </summary>
    private GameObject _highDamagedOutline   = null;
    private GameObject _dangerOutline = null;

    /// <summary>
    /// Parent of the money and viewer particles. ClearParticles returns every child found here to
    /// the pool when the game ends.
    /// </summary>
    private RectTransform _rttrParticles = null;

    // Action progress gauge
    private RectTransform _rttrAPGaugeAttention  = null;
    /// <summary>
    /// Gauges for the three action categories, found under InGame/Top Bar/Center/Action Progress
    /// and handed out by GetActionProgressGauge.
    /// </summary>
    private RectTransform _rttrAPGaugeDevastator = null;
    private RectTransform _rttrAPGaugeCriminal   = null;

    // Rect transform for the transformation of object
    private RectTransform _rttrStarPanel = null;
    /// <summary>
    /// Top-bar icon rects exposed through StarPanel, LikePanel and ViewerPanel. Each stays null
    /// when its path is missing.
    /// </summary>
    private RectTransform _rttrLikePanel = null;
    private RectTransform _rttrViewerPanel = null;
    
    // UI Image
    private Image _imgBlackScreen = null;

    // 피격 아웃라인
    private Image _imgLowDamagedOutline = null;
    /// <summary>
    /// Images of the two hit outlines. DamagedOutlineProcess resets their colour to white and then
    /// fades their alpha.
    /// </summary>
    private Image _imgHighDamagedOutline = null;

    // 인게임 옵션 아이콘
    private Image _imgInGameBGMIcon = null;
    /// <summary>
    /// Pause-screen sound icons. PauseGame and the two toggle methods refresh them so they match
    /// the current MasterAudio mute flags.
    /// </summary>
    private Image _imgInGameSFXIcon = null;

    private TextMeshProUGUI _txtInGameBGM = null;
    private TextMeshProUGUI _txtInGameSFX = null;

    /// <summary>
    /// Drives the danger outline's colour. Its Activated flag keeps the health handler from
    /// restarting it on every health update below the threshold.
    /// </summary>
    private ImageColorChanger _iccDanger = null;
    
    // Loading Screen
    private GameObject _loadingScreen = null;
    
    // Menu controller
    private LobbyMenu _currentLobbyMenu    = null;
    /// <summary>
    /// Base camp controller. Every lobby menu switch waits on its RoomChangeProcess coroutine
    /// before the next menu is entered.
    /// </summary>
    private BaseCampController _ctrlBasecamp = null;
    
    // Process
    private bool _onMenuMove    = false;
    /// <summary>
    /// _onMenuMove is true while a lobby menu switch runs and blocks any other switch until it
    /// clears. _fadeInProcess is set by FadeIn for the length of its alpha loop.
    /// </summary>
    private bool _fadeInProcess = false;
    
    // Speed
    private float _currentSpeed = 0.0f;
    private int _currentMoney   = 0;
    private float _speedTimer   = 0.0f;
    
    // Flag
    private bool _existsPickedCar = false;

    // Floating Mark
    private Dictionary<int, GameObject> _floatingHealthBars = null;

    // Flasher 
    [SerializeField]
    public FlashingInfo[] StudioFlashings;
    [SerializeField]
    public Color StudioPickingColor;

    //////////////////////////////////////////////////////////////////////////
    private static UIManager _instance = null;
    /// <summary>
    /// Finds the component with FindObjectOfType on first access and caches it. Returns null while
    /// no UIManager exists in the loaded scenes.
    /// </summary>
    public static UIManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(UIManager)) as UIManager;
            }
            return _instance;
        }
    }

    /// <summary>
    /// Reports None until a menu has been entered, because only the lobby-enter and menu-move
    /// coroutines assign _currentLobbyMenu.
    /// </summary>
    public LobbyMenuType CurrentLobbyMenuType
    {
        get
        {
            if (_currentLobbyMenu == null)
            {
                return LobbyMenuType.None;
            }
            return _currentLobbyMenu.GetMenuType();
        }
    }

    public bool IsMenuMoveProcess
    {
        get{
            return _onMenuMove;
        }
    }
    
    public bool IsFadeInProcess
    {
        get{
            return _fadeInProcess;
        }
    }

    public RectTransform RttrParticles
    {
        get{
            return _rttrParticles;
        }
    }

    public RectTransform StarPanel
    {
        get{
            return _rttrStarPanel;
        }
    }

    public RectTransform LikePanel
    {
        get{
            return _rttrLikePanel;
        }
    }

    public RectTransform ViewerPanel
    {
        get{
            return _rttrViewerPanel;
        }
    }
    /// <summary>
    /// Creates the two dictionaries before anything can register into them, then caches objects
    /// found by absolute path or under the canvas. The loading-screen and tutorial lookups call
    /// Find on _trCanvas directly, so the scene must contain a root object named Canvas.
    /// </summary>
    private void Awake()
    {
        _ingameGUI = new Dictionary<InGameGUIType, InGameGUIInfo>();
        _floatingHealthBars = new Dictionary<int, GameObject>();

        // Get the canvas
        GameObject objCanvas = GameObject.Find("/Canvas");
        if (objCanvas != null)
        {
            _trCanvas = objCanvas.transform;
        }

        GameObject objCanvas3D = GameObject.Find("/Canvas 3D");
        if (objCanvas3D != null)
        {
            _trCanvas3D = objCanvas3D.transform;
        }

        // Loading screen
        var tfLoadingScreen = _trCanvas.Find("Loading Screen");
        if(tfLoadingScreen != null){
            _loadingScreen = tfLoadingScreen.gameObject;
        }

        // Get the basecamp controller
        GameObject objBaseCamp = GameObject.Find("/BaseCamp");
        if (objBaseCamp != null)
        {
            _ctrlBasecamp = objBaseCamp.GetComponent<BaseCampController>();
        }

        // Get tutorial component
        var tfTutorial = _trCanvas.Find("Tutorial");
        if(tfTutorial != null){
            _ctrlTutorial = tfTutorial.GetComponent<GUITutorial>();
        }

        // Initialize GUI
        InitializeInput();
        
        // The input, action-gauge, black-screen, 3D-mark and outline lookups only read the scene
        // hierarchy, so they can run in Awake. Unity runs Awake before any Start for objects
        // present at load.
        InitializeActionProgress();
        
        InitializeBlackScreen();
        
        // Initialize health bar
        InitializeFloatingMarks();

        // Initialize
        InitializeDamagedOutline();
        
        // This listener is added in Awake, earlier than all the other listeners, which are added
        // in Start.
        EventManager.Instance.AddListener<EvntGameInitialLoading>(OnEvent);
    }
    
    /// <summary>
    /// Modal, lobby and in-game panels are resolved here, after every Awake has run. Each listener
    /// added afterwards is routed by its event type to the matching OnEvent overload further down.
    /// </summary>
    private void Start()
    {
        InitializeModalPanel();
        
        InitializeLobbyGUI();
        InitializeInGameGUI();

        _fadeInProcess      = false;

        // Event Register
        EventManager.Instance.AddListener<EvntGameGetMapItem>(OnEvent);
        EventManager.Instance.AddListener<EvntGameObtainMoney>(OnEvent);
        EventManager.Instance.AddListener<EvntGameOver>(OnEvent);
        EventManager.Instance.AddListener<EvntGameOverFirst>(OnEvent);
        EventManager.Instance.AddListener<EvntGameReturnToLobbyProcess>(OnEvent);
        EventManager.Instance.AddListener<EvntGameRevivalProcess>(OnEvent);
        EventManager.Instance.AddListener<EvntGameStartProcess>(OnEvent);
        EventManager.Instance.AddListener<EvntGameUpdateViewerIncrement>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbyAcquiredVehicle>(OnEvent);
        EventManager.Instance.AddListener<EvntPlayerInvincible>(OnEvent);
        EventManager.Instance.AddListener<EvntPlayerUpdateHealth>(OnEvent);
        EventManager.Instance.AddListener<EvntPlayerUpdateSkillCount>(OnEvent);
        EventManager.Instance.AddListener<EvntVehicleReversing>(OnEvent);
        
    }

    private void Update()
    {
        // Escape is handled only in the lobby phase. The conditions are tested top to bottom and
        // the first match decides. Busy states (game start, return to lobby, a running tutorial,
        // an unfinished lobby tutorial, an IAP or a coupon in progress) swallow the key. An open
        // dialogue or panel is closed, one per press. A sub menu goes back to the garage. Only
        // when none of these apply is the exit confirmation shown.
        GamePhaseType phase = CoreManager.Instance.Phase;

        // 로비 씬에서만 활성화
        // 튜토리얼 진행중이라면 비활성화
        if (Input.GetKeyDown(KeyCode.Escape) && phase.Equals(GamePhaseType.Lobby))
        {
            // Whether the exit dialogue is shown
            bool show_exit_dialogue = false;

            // 확인이 필요한 튜토리얼
            UserBehaviourCheckType check_type = UserBehaviourCheckType.Tutorial_Lobby_Ready;

            // 게임 시작 중
            if (CoreManager.Instance.IsGameStartProgress)
            {
                show_exit_dialogue = false;
            }
            // 로비로 돌아가는 중
            else if(CoreManager.Instance.IsReturnToLobbyProgress)
            {
                show_exit_dialogue = false;
            }
            // 튜토리얼 진행중
            else if (IsTutorialInProgress())
            {
                show_exit_dialogue = false;
            }
            // 튜토리얼을 아직 완료하지 않은 경우
            else if (!CoreManager.Instance.IsDoneUserBehaviour(check_type))
            {
                show_exit_dialogue = false;
            }
            else if (_ctrlLobbyShop != null && _ctrlLobbyShop.IAPInProgress)
            {
                show_exit_dialogue = false;
            }
            else if (_ctrlLobbyOption != null && _ctrlLobbyOption.CouponInProgress)
            {
                show_exit_dialogue = false;
            }
            // 대화상자가 떠 있는 경우
            else if (IsOpenedDialogue())
            {
                // Only the modal dialogue is closed on this press. The exit prompt can appear on a
                // later press.
                CloseDialogueForEscape();
            }
            else if (_ctrlLobbyPlatform != null && _ctrlLobbyPlatform.IsOpenPanel())
            {
                _ctrlLobbyPlatform.HidePanelAutomatically();
            }
            // 지갑이 펼쳐지지 않은 경우
            else if(_ctrlLobbyMainMenu != null && !_ctrlLobbyMainMenu.ActivatedMoneyPanel)
            {
                // Tested before the option, status, mission and shop panels. While the money panel
                // is not activated, Escape is therefore ignored even if one of those panels is
                // open.
                show_exit_dialogue = false;
            }
            // 옵션이 떠 있는 경우
            else if (_ctrlLobbyOption != null && _ctrlLobbyOption.IsOpenPanel())
            {
                _ctrlLobbyOption.HidePanelAutomatically();
            }
            // 유저 기록 창이 떠 있는 경우
            else if (_ctrlLobbyStatus != null && _ctrlLobbyStatus.IsOpenPanel())
            {
                _ctrlLobbyStatus.HidePanel();
            }
            // 일일 미션 창이 떠 있는 경우
            else if(_ctrlLobbyDailyMission != null && _ctrlLobbyDailyMission.IsOpenPanel())
            {
                _ctrlLobbyDailyMission.HidePanel();
            }
            // 상점 창이 떠 있는 경우
            else if (_ctrlLobbyShop != null && _ctrlLobbyShop.IsOpenPanel())
            {
                _ctrlLobbyShop.HidePanel();
            }
            // 하위 메뉴가 있는 경우
            else if (_ctrlLobbyMainMenu != null && _ctrlLobbyMainMenu.IsSubMenu())
            {
                // MoveToGarage may itself show a confirmation when the player is leaving the
                // delivery menu with rewards left.
                MoveToGarage();
            }
            // 궂이 창을 닫을 필요가 없는 경우
            else
            {
                show_exit_dialogue = true;
            }

            if (show_exit_dialogue)
            {
                string message = ScriptLocalization.Get("Common/game_exit_message");
            	// Data is saved before Application.Quit is called. The no action is empty, so
            	// declining triggers nothing further from this code.
            	UnityAction yes_action = delegate {
                    CoreManager.Instance.SaveData();
                    Application.Quit();
            	};
            	UnityAction no_action = delegate {
            	};
            	
            	Instance.ShowModalPanel(message, yes_action, no_action);
            }
        }
    }
    
    public void ProgressDelivery()
    {
        CoreManager.Instance.ProgressDelivery();
    }

    /// <summary>
    /// Forwards to the tutorial component and does nothing when Canvas/Tutorial had no GUITutorial.
    /// </summary>
    public void ShowTutorial(UserBehaviourCheckType tutorial_type, bool use_pause, float delay_time)
    {
        if(_ctrlTutorial != null){
            _ctrlTutorial.ShowTutorial(tutorial_type, use_pause, delay_time);
        }
    }

    /// <summary>
    /// Returns false when there is no tutorial component, so the Escape handling in Update then
    /// moves on to its later checks.
    /// </summary>
    public bool IsTutorialInProgress()
    {
        if(_ctrlTutorial == null){
            return false;
        }
        return _ctrlTutorial.IsTutorialInProgress();
    }

    /// <summary>
    /// Shows the pause overlay and refreshes its sound widgets from the current MasterAudio flags
    /// before queuing the pause event. Playlist muting drives the BGM icon and label, and mixer
    /// muting drives the SFX ones.
    /// </summary>
    public void PauseGame()
    {
        // The StringBuilder is shared through ResourceManager, so each use clears it by setting
        // Length to 0 before formatting. A null builder skips only the text labels; the icons are
        // still updated.
        StringBuilder build = ResourceManager.Instance.StringBuilder;

        if(_pauseScreen != null){
            _pauseScreen.SetActive(true);
        }

        if(_imgInGameBGMIcon != null){
            if(MasterAudio.PlaylistsMuted){
                _imgInGameBGMIcon.sprite = ResourceManager.Instance.BGMOffSprite;
            }else{
                _imgInGameBGMIcon.sprite = ResourceManager.Instance.BGMOnSprite;
            }
        }

        if(_txtInGameBGM != null && build != null){
            string value = MasterAudio.PlaylistsMuted ? "Off" : "On";
            build.Length = 0;
            // The label is the localized name, a newline, then On or Off. For example, with
            // playlists muted the music name is shown above Off.
            build.AppendFormat("{0}\n{1}", ScriptLocalization.Lobby.option_sound_music, value);
            _txtInGameBGM.SetText(build.ToString());
        }

        if(_imgInGameSFXIcon != null){
            if(MasterAudio.MixerMuted){
                _imgInGameSFXIcon.sprite = ResourceManager.Instance.SFXOffSprite;
            }else{
                _imgInGameSFXIcon.sprite = ResourceManager.Instance.SFXOnSprite;
            }
        }

        if(_txtInGameSFX != null && build != null){
            string value = MasterAudio.MixerMuted ? "Off" : "On";
            build.Length = 0;
            build.AppendFormat("{0}\n{1}", ScriptLocalization.Lobby.option_sound_sfx, value);
            _txtInGameSFX.SetText(build.ToString());
        }

        // 이벤트
        EvntGamePause e = EventManager.Instance.GetEvent<EvntGamePause>();
        if(e != null){
            EventManager.Instance.QueueEvent(e);
        }
    }
    
    /// <summary>
    /// Hides the overlay and queues the resume event. RetireGame's confirm action calls this before
    /// it ends the game.
    /// </summary>
    public void ResumeGame()
    {
        if(_pauseScreen != null){
            _pauseScreen.SetActive(false);
        }

        // 이벤트
        EvntGameResume e = EventManager.Instance.GetEvent<EvntGameResume>();
        if(e != null){
            EventManager.Instance.QueueEvent(e);
        }
    }
    
    /// <summary>
    /// Asks for confirmation first. On yes, the game is resumed, which hides the pause screen and
    /// queues the resume event, and then GameManager is asked to end the game at once. Cancel does
    /// nothing.
    /// </summary>
    public void RetireGame()
    {
        string key = "InGame/pause_retire_message";
        string message = ScriptLocalization.Get(key);
        
        // Build ok action
        UnityAction ok_action = delegate {
            ResumeGame();

            GameManager.Instance.RequestGameOverImmediately();
        };
        
        // Build cancel action
        UnityAction cancel_action = delegate {
        };
        
        ShowModalPanel(message, ok_action, cancel_action);
    }
    
    /// <summary>
    /// Flips the playlist mute flag, refreshes the label and icon from the new value and saves it
    /// through CoreManager. For example, starting unmuted, one call mutes playlists, shows Off with
    /// the off sprite and saves true.
    /// </summary>
    public void ToggleInGameBGM()
    {
        StringBuilder build = ResourceManager.Instance.StringBuilder;
        MasterAudio.PlaylistsMuted = !MasterAudio.PlaylistsMuted;
        
        if(_txtInGameBGM != null && build != null){
            string value = MasterAudio.PlaylistsMuted ? "Off" : "On";
            build.Length = 0;
            build.AppendFormat("{0}\n{1}", ScriptLocalization.Lobby.option_sound_music, value);
            _txtInGameBGM.SetText(build.ToString());
        }
        if(_imgInGameBGMIcon != null){
            if(MasterAudio.PlaylistsMuted){
                _imgInGameBGMIcon.sprite = ResourceManager.Instance.BGMOffSprite;
            }else{
                _imgInGameBGMIcon.sprite = ResourceManager.Instance.BGMOnSprite;
            }
        }

        CoreManager.Instance.SaveBGMOption(MasterAudio.PlaylistsMuted);
    }
    
    /// <summary>
    /// Same flow as ToggleInGameBGM, but it flips MasterAudio.MixerMuted and updates the SFX label,
    /// the SFX sprites and the saved SFX option.
    /// </summary>
    public void ToggleInGameSFX()
    {
        StringBuilder build = ResourceManager.Instance.StringBuilder;
        MasterAudio.MixerMuted = !MasterAudio.MixerMuted;
        
        if(_txtInGameSFX != null && build != null){
            string value = MasterAudio.MixerMuted ? "Off" : "On";
            build.Length = 0;
            build.AppendFormat("{0}\n{1}", ScriptLocalization.Lobby.option_sound_sfx, value);
            _txtInGameSFX.SetText(build.ToString());
        }
        if(_imgInGameSFXIcon != null){
            if(MasterAudio.MixerMuted){
                _imgInGameSFXIcon.sprite = ResourceManager.Instance.SFXOffSprite;
            }else{
                _imgInGameSFXIcon.sprite = ResourceManager.Instance.SFXOnSprite;
            }
        }

        CoreManager.Instance.SaveSFXOption(MasterAudio.MixerMuted);
    }

    /// <summary>
    /// Attempts the purchase through CoreManager. Only a false result opens the not-enough-stars
    /// prompt, whose confirm opens the shop and whose cancel does nothing.
    /// </summary>
    public void BuyVehicleByStar()
    {
        if(!CoreManager.Instance.BuyCurrentVehicle()){
            string key = "Lobby/modal_not_enough_star";
            // The localized text stores line breaks as a backslash followed by n, and Replace
            // turns them into real newlines before display.
            string message = ScriptLocalization.Get(key).Replace("\\n", "\n");

            UnityAction ok_action = delegate{
                // show shop panel
                ShowShopPanel();
            };
            
            UnityAction cancel_action = delegate{
                // do nothing
            };
            
            ShowModalPanel(message, ok_action, cancel_action);
        }
    }

    public void ShowPlatformPanel()
    {
        if(_ctrlLobbyPlatform != null){
            _ctrlLobbyPlatform.ShowPanel();
        }
    }
    
    public void HidePlatformPanel()
    {
        if(_ctrlLobbyPlatform != null){
            _ctrlLobbyPlatform.HidePanel();
        }
    }

    /// <summary>
    /// Opens the shop panel with argument 1; what that value selects is decided inside LobbyShop.
    /// </summary>
    public void ShowShopPanel()
    {
        if(_ctrlLobbyShop != null){
            _ctrlLobbyShop.ShowPanel(1);
        }
    }

    public void ShowOptionPanel()
    {
        if(_ctrlLobbyOption != null){
            _ctrlLobbyOption.ShowPanel();
        }
    }

    /// <summary>
    /// Ignored while another switch runs or before any menu has been entered. Leaving the delivery
    /// menu with a picked reward and remaining rewards asks for confirmation first. For example,
    /// picked with 2 remaining shows the warning, while picked with 0 remaining, or nothing picked,
    /// moves at once.
    /// </summary>
    public void MoveToGarage()
    {
        if(_onMenuMove){
            return;
        }
        if(_currentLobbyMenu == null){
            return;
        }
        
        LobbyMenuType current_type = _currentLobbyMenu.GetMenuType();
        
        if(current_type == LobbyMenuType.Delivery){
            // 완료하지 못한 보상이 존재하는지 확인
            bool picked = CoreManager.Instance.IsPickedDeliveryReward();
            int remain = CoreManager.Instance.CalculateDeliveryRewardRemainCount();
            if(picked && remain > 0){
            
                string key = "Lobby/delivery_exit_warning_remain_reward";
                string message = ScriptLocalization.Get(key).Replace("\\n", "\n");
                
            	UnityAction yes_action = delegate {
                    // Started only when the player confirms. The coroutine checks _onMenuMove
                    // again, because another switch may have begun while the dialogue was open.
                    StartCoroutine(MoveToGarageProcess());
            	};
                
            	UnityAction no_action = delegate {
            	};
                
                ShowModalPanel(message, yes_action, no_action);
            }else{
                StartCoroutine(MoveToGarageProcess());
            }
        }else{
            StartCoroutine(MoveToGarageProcess());
        }
    }
    
    /// <summary>
    /// Starts the studio switch unless a menu switch is already running.
    /// </summary>
    public void MoveToBroadcasting()
    {
        if(_onMenuMove){
            return;
        }
        StartCoroutine(MoveToBroadcastingProcess());
    }
    
    /// <summary>
    /// Enters delivery only once the moving mart is open. Otherwise it shows a one-button notice
    /// with the current and required progress and does not move.
    /// </summary>
    public void MoveToDelivery()
    {
        if(_onMenuMove){
            return;
        }

        // 오픈 전
        if(CoreManager.Instance.IsOpenMovingMart){
            StartCoroutine(MoveToDeliveryProcess());
        }else{
            int progress = CoreManager.Instance.DeliveryProgress;
            int max_progress = Globals.MaxDeliveryProgress;

            string key = "Lobby/menu_delivery_rejection";
            string message = ScriptLocalization.Get(key).Replace("\\n", "\n");
            // The {VALUE} and {MAX} placeholders in the localized text are filled with the
            // progress numbers. For example, progress 3 of a maximum of 10 writes 3 and 10.
            message = message.Replace("{VALUE}", progress.ToString());
            message = message.Replace("{MAX}", max_progress.ToString());

            ShowModalPanel(message, delegate{
            });
        }
    }
    
    public void MoveToVehicleShop()
    {
        if(_onMenuMove){
            return;
        }
        StartCoroutine(MoveToVehicleShopProcess());
    }
    
    /// <summary>
    /// Keeps the first registration for each type and ignores later ones with the same type.
    /// Nothing here removes entries, and each entry takes part in the show, hide, start and end
    /// loops below.
    /// </summary>
    public void RegisterIngameGUI(InGameGUIType gui_type, InGameGUIInfo info)
    {
        if(_ingameGUI == null){
            return;
        }
        if(_ingameGUI.ContainsKey(gui_type)){
            return;
        }
        
        _ingameGUI.Add(gui_type, info);
    }
    
    /// <summary>
    /// Activates one registered entry and calls its controller's Enter. A type that was never
    /// registered is ignored.
    /// </summary>
    private void ShowInGameGUI(InGameGUIType gui_type)
    {
        InGameGUIInfo info;
        if(!_ingameGUI.TryGetValue(gui_type, out info)){
            return;
        }

        // GUI Set active
        if(info.Gui != null){
            info.Gui.SetActive(true);
        }
        // Controller 
        if(info.Controller != null){
            info.Controller.Enter();
        }
    }
    
    /// <summary>
    /// Only toggles the GameObjects. Controllers are not notified, unlike in the start and end
    /// dispatches.
    /// </summary>
    public void HideAllInGameGUI()
    {
        if(_ingameGUI == null){
            return;
        }
        
        foreach(var pair in _ingameGUI)
        {
            var info = pair.Value;
            
            // GUI
            if(info.Gui != null){
                info.Gui.SetActive(false);
            }
        }
    }
    
    public void ShowAllInGameGUI()
    {
        if(_ingameGUI == null){
            return;
        }
        
        foreach(var pair in _ingameGUI)
        {
            var info = pair.Value;
            
            // GUI
            if(info.Gui != null){
                info.Gui.SetActive(true);
            }
        }
    }
    
    // Process
    private void DispatchOnStartGameEvent()
    {
        // Each GUI is activated before its controller's OnStartGame, so the controller already
        // runs on an active object.
        if(_ingameGUI == null){
            return;
        }
        
        foreach(var pair in _ingameGUI)
        {
            var info = pair.Value;
            
            // GUI
            if(info.Gui != null){
                info.Gui.SetActive(true);
            }
            
            // Controller 
            if(info.Controller != null){
                info.Controller.OnStartGame();
            }
        }
    }
    
    /// <summary>
    /// Reverses the order used at start: OnEndGame runs while the GUI is still active, and the
    /// object is hidden afterwards.
    /// </summary>
    private void DispatchOnEndGameEvent()
    {
        if(_ingameGUI == null){
            return;
        }
        
        foreach(var pair in _ingameGUI)
        {
            var info = pair.Value;
            
            // Controller 
            if(info.Controller != null){
                info.Controller.OnEndGame();
            }
            
            // GUI
            if(info.Gui != null){
                info.Gui.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Maps rarity to an array slot by subtracting one and clamping at zero. Rarity values 0 and 1
    /// both use slot 0, and value 3 uses slot 2. Returns false with a default FlashingInfo when the
    /// array is missing, empty or too short for the slot.
    /// </summary>
    public bool GetFlashingInfo(Rarity rarity, out FlashingInfo flashing_info)
    {
        flashing_info = new FlashingInfo();

        if(StudioFlashings == null){
            return false;
        }

        int flashing_index = Mathf.Max(0, (int)rarity - 1);

        if(StudioFlashings.Length <= 0 || StudioFlashings.Length <= flashing_index){
            return false;
        }

        flashing_info = StudioFlashings[flashing_index];

        return true;
    }

    //////////////////////////////////////////////////////////////////////////
    // Lobby GUI 초기화
    private void InitializeLobbyGUI()
    {
        // Every lobby panel is looked up under Canvas/Lobby. If that child is missing, all lobby
        // controllers stay null, delivery included, because the return below comes before
        // InitializeDeliveryGUI.
        if(_trCanvas == null){
            return;
        }
        var tfLobby = _trCanvas.Find("Lobby");
        if(tfLobby == null){
            return;
        }
        _lobby = tfLobby.gameObject;

        var tfMainMenu = tfLobby.Find("Main Menu");
        if(tfMainMenu != null){
            _ctrlLobbyMainMenu = tfMainMenu.GetComponent<LobbyMainMenu>();
        }

        var tfGarage = tfLobby.Find("Garage");
        if(tfGarage != null){
            _ctrlLobbyGarage = tfGarage.GetComponent<LobbyGarage>();
        }

        var tfUserName = tfLobby.Find("User Name");
        if(tfUserName != null){
            _ctrlLobbyUserName = tfUserName.GetComponent<LobbyUserName>();
        }
        
        var tfVehicleInfo = tfLobby.Find("Vehicle Information");
        if(tfVehicleInfo != null){
            _ctrlLobbyVehicleInfo = tfVehicleInfo.GetComponent<LobbyVehicleInformation>();
        }
        
        var tfBroadcasting = tfLobby.Find("Broadcasting");
        if(tfBroadcasting != null){
            _ctrlLobbyBroadcasting = tfBroadcasting.GetComponent<LobbyBroadcasting>();
        }

        var tfPlatform = tfLobby.Find("Platform Selection");
        if(tfPlatform != null){
            _ctrlLobbyPlatform = tfPlatform.GetComponent<LobbyPlatform>();
        }

        var tfShop = tfLobby.Find("Shop");
        if(tfShop != null){
            _ctrlLobbyShop = tfShop.GetComponent<LobbyShop>();
        }

        var tfVehicleShop = tfLobby.Find("Vehicle Shop");
        if(tfVehicleShop != null){
            _ctrlLobbyVehicleShop = tfVehicleShop.GetComponent<LobbyVehicleShop>();
        }

        var tfOption = tfLobby.Find("Option");
        if(tfOption != null){
            _ctrlLobbyOption = tfOption.GetComponent<LobbyOption>();
        }

        var tfStatus = tfLobby.Find("User Status");
        if(tfStatus != null){
            _ctrlLobbyStatus = tfStatus.GetComponent<LobbyStatus>();
        }
        
        var tfMission = tfLobby.Find("Viewer Mission");
        if(tfMission != null){
            _ctrlLobbyDailyMission = tfMission.GetComponent<LobbyDailyMission>();
        }

        InitializeDeliveryGUI();
    }
    
    /// <summary>
    /// Uses paths from the canvas root rather than from the Lobby transform, then primes the
    /// vehicle-entry bubble.
    /// </summary>
    private void InitializeDeliveryGUI()
    {
        if(_trCanvas == null){
            return;
        }
        
        var tfDelivery = _trCanvas.Find("Lobby/Delivery");
        if(tfDelivery != null){
            _ctrlLobbyDelivery = tfDelivery.GetComponent<LobbyDelivery>();
        }
        
        var tfBubble = _trCanvas.Find("Lobby/Delivery/Delivery/Vehicle Entry Bubble");
        if(tfBubble != null){
            _lobbyDeliveryVehicleBubble = tfBubble.gameObject;
            if(_lobbyDeliveryVehicleBubble != null){
                // 이펙트 초기화
                _lobbyDeliveryVehicleBubble.SetActive(true);
                // Switching on and then off lets Unity run Awake on components that start
                // inactive, as long as the parent hierarchy is active, and leaves the bubble
                // hidden.
                _lobbyDeliveryVehicleBubble.SetActive(false);
            }
        }
    }
    
    //////////////////////////////////////////////////////////////////////////
    // In-Game GUI 초기화
    private void InitializeInGameGUI()
    {
        if(_trCanvas == null){
            return;
        }
        var tfIngame = _trCanvas.Find("InGame");
        if(tfIngame != null){
            _ingame = tfIngame.gameObject;
            if(_ingame != null){
                // Same on-then-off priming for the in-game root, which then stays hidden until the
                // game-start Done phase activates it.
                _ingame.SetActive(true);
                _ingame.SetActive(false);
            }
        } 
        
        // The first-game-over, result and pause panels are children of InGame but are hidden
        // individually. Activating InGame at game start therefore does not bring them up with it.
        var tfFirstGameOver = _trCanvas.Find("InGame/First GameOver");
        if(tfFirstGameOver != null){
            _ingameFirstGameOver = tfFirstGameOver.gameObject;
            _ctrlIngameFirstGameOver = tfFirstGameOver.GetComponent<InGameFirstGameOver>();
            if(_ingameFirstGameOver != null){
                _ingameFirstGameOver.SetActive(false);
            }
        } 

        var tfResult = _trCanvas.Find("InGame/Result");
        if(tfResult != null){
            _ingameResult = tfResult.gameObject;
            _ctrlIngameResult = tfResult.GetComponent<InGameResult>();
            if(_ingameResult != null){
                _ingameResult.SetActive(false);
            }
        }

        var tfPause = _trCanvas.Find("InGame/Pause Screen");
        if(tfPause != null){
            _pauseScreen = tfPause.gameObject;

            // Paths are resolved relative to the pause screen. Any missing icon or label stays
            // null, and the pause and toggle code then skips it.
            var tfBGMIcon = tfPause.Find("Panel/Sound/BGM/Icon");
            if(tfBGMIcon != null){
                _imgInGameBGMIcon = tfBGMIcon.GetComponent<Image>();
            }

            var tfBGMText = tfPause.Find("Panel/Sound/BGM/Text");
            if(tfBGMText != null){
                _txtInGameBGM = tfBGMText.GetComponent<TextMeshProUGUI>();
            }

            var tfSFXIcon = tfPause.Find("Panel/Sound/SFX/Icon");
            if(tfSFXIcon != null){
                _imgInGameSFXIcon = tfSFXIcon.GetComponent<Image>();
            }

            var tfSFXText = tfPause.Find("Panel/Sound/SFX/Text");
            if(tfSFXText != null){
                _txtInGameSFX = tfSFXText.GetComponent<TextMeshProUGUI>();
            }

            if(_pauseScreen != null){
                _pauseScreen.SetActive(false);
            }
        }

        var tfStarRect = _trCanvas.Find("InGame/Top Bar/Right/Star/Icon");
        if(tfStarRect != null){
            _rttrStarPanel = tfStarRect as RectTransform;
        }

        var tfLikeRect = _trCanvas.Find("InGame/Top Bar/Right/Like/Icon");
        if(tfLikeRect != null){
            _rttrLikePanel = tfLikeRect as RectTransform;
        }

        var tfViewerRect = _trCanvas.Find("InGame/Top Bar/Left/Viewer Count/Icon");
        if(tfViewerRect != null){
            _rttrViewerPanel = tfViewerRect as RectTransform;
        }

        var tfParticles = _trCanvas.Find("InGame/Particles");
        if(tfParticles != null){
            _rttrParticles = tfParticles as RectTransform;
        }

        InitializeSkillButton();
    }
    
    // GUI 비활성화
    private void HideInGameGUI()
    {
        // The outlines sit under InGame, but deactivating a parent leaves each child's own active
        // flag set, so they are switched off here to start hidden next game. The reversing icon
        // and invincible mark live on the 3D canvas and need their own reset.
        if(_ingame != null){
            _ingame.SetActive(false);
        }
        
        // 피격 아웃라인
        if(_lowDamagedOutline != null){
            _lowDamagedOutline.SetActive(false);
        }
        if(_highDamagedOutline != null){
            _highDamagedOutline.SetActive(false);
        }
        if(_dangerOutline != null){
            _dangerOutline.SetActive(false);
        }
        if(_reversingIcon != null){
            _reversingIcon.SetActive(false);
        }
        if(_invincibleMark != null){
            _invincibleMark.SetActive(false);
        }
    }
    
    /// <summary>
    /// Returns null for any other category, or when the gauge was not found during Awake.
    /// </summary>
    public RectTransform GetActionProgressGauge(ActionCategory action_category)
    {
        switch(action_category){
        case ActionCategory.Attention:
            return _rttrAPGaugeAttention;
        case ActionCategory.Devastator:
            return _rttrAPGaugeDevastator;
        case ActionCategory.Criminal:
            return _rttrAPGaugeCriminal;
        default:
            return null;
        }
    }
    /// <summary>
    /// Resolves the three gauges under the top bar's Action Progress node. When that node is
    /// missing, all three stay null.
    /// </summary>
    private void InitializeActionProgress()
    {
        if(_trCanvas == null){
            return;
        }
        
        var tfActionProgress = _trCanvas.Find("InGame/Top Bar/Center/Action Progress");
        if(tfActionProgress == null){
            return;
        }
        
        var tfAttention = tfActionProgress.Find("Attention");
        if(tfAttention != null){
            _rttrAPGaugeAttention = tfAttention as RectTransform;
        }

        var tfDevastator = tfActionProgress.Find("Devastator");
        if(tfDevastator != null){
            _rttrAPGaugeDevastator = tfDevastator as RectTransform;
        }

        var tfCriminal = tfActionProgress.Find("Criminal");
        if(tfCriminal != null){
            _rttrAPGaugeCriminal = tfCriminal as RectTransform;
        }
    }
    
    /// <summary>
    /// Returns every particle child to the object pool. GameOverProcess calls it once the in-game
    /// GUI has been told the game ended.
    /// </summary>
    private void ClearParticles()
    {
        if(_rttrParticles == null){
            return;
        }

        // Walking from the last child down keeps the indices of children not yet visited valid,
        // even when returning one to the pool takes it out of this parent.
        for(int i = _rttrParticles.childCount - 1; i >= 0; --i){
            var particle = _rttrParticles.GetChild(i);
            if(particle == null){
                // A null child ends the whole method, so children with lower indices are left in
                // place.
                return;
            }

            ObjectPoolManager.Instance.ReturnGameObject(particle.gameObject);
        }
    }

    private void InitializeInput()
    {
        if(_trCanvas == null){
            return;
        }
        
        var tfInput = _trCanvas.Find("Input");
        if(tfInput != null){
            _input = tfInput.gameObject;
        }
        var tfTouch = _trCanvas.Find("Input/Touch");
        if(tfTouch != null){
            _inputTouch = tfTouch.gameObject;
        }
        var tfJoystick = _trCanvas.Find("Input/Joystick");
        if(tfJoystick != null){
            _inputJoystick = tfJoystick.gameObject;
        }
    }
    
    /// <summary>
    /// Shows the input root and exactly one scheme. Option type 1 selects touch, and any other
    /// value, such as 0 or 2, selects the joystick.
    /// </summary>
    private void ShowControl()
    {
        if(_input != null){
            _input.SetActive(true);
        }
        
        int option_type = CoreManager.Instance.ControlOptionType;
        switch(option_type){
        case 1:
            // Touch
            if(_inputTouch != null){
                _inputTouch.SetActive(true);
            }    
            if(_inputJoystick != null){
                _inputJoystick.SetActive(false);
            }        
            break;
        default:
            // Joystick
            if(_inputTouch != null){
                _inputTouch.SetActive(false);
            }    
            if(_inputJoystick != null){
                _inputJoystick.SetActive(true);
            }   
            break;
        }
    }
    
    private void HideControl()
    {
        if(_input != null){
            _input.SetActive(false);
        }
    }
    
    /// <summary>
    /// Two-button dialogue. It does nothing when no GUIModalDialogue was found, so neither callback
    /// can run in that case.
    /// </summary>
    public void ShowModalPanel(string message, UnityAction yes_action, UnityAction no_action)
    {
        if(_ctrlModalPanel != null){
            _ctrlModalPanel.ShowDialogue(message, yes_action, no_action);
        }
    }
    /// <summary>
    /// One-button variant, used for plain notices such as the delivery rejection.
    /// </summary>
    public void ShowModalPanel(string message, UnityAction ok_action)
    {
        if(_ctrlModalPanel != null){
            _ctrlModalPanel.ShowDialogue(message, ok_action);
        }
    }
    public void CloseDialogueForEscape()
    {
        if(_ctrlModalPanel != null){
            _ctrlModalPanel.CloseDialogueForEscape();
        }
    }

    /// <summary>
    /// Returns false when the modal controller is missing, so Escape handling in Update then skips
    /// the dialogue branch.
    /// </summary>
    public bool IsOpenedDialogue()
    {
        return _ctrlModalPanel != null && _ctrlModalPanel.IsOpenedDialogue();
    }

    /// <summary>
    /// Runs from Start. Until then _ctrlModalPanel is null, and the ShowModalPanel overloads do
    /// nothing.
    /// </summary>
    private void InitializeModalPanel()
    {
        if(_trCanvas == null){
            return;
        }
        
        var tfModalPanel = _trCanvas.Find("Modal Panel");
        if(tfModalPanel != null){
            _ctrlModalPanel = tfModalPanel.GetComponent<GUIModalDialogue>();
        }
    }
    
    private void InitializeSkillButton()
    {
        if(_trCanvas == null){
            return;
        }
        
        var tfSkillButton = _trCanvas.Find("InGame/Skill Button");
        if(tfSkillButton != null){
            _skillButton = tfSkillButton.gameObject;
            if(_skillButton != null){
                _skillButton.SetActive(true);
                _skillButton.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Caches the Image whose alpha FadeIn and FadeOut animate, and starts the black screen hidden.
    /// </summary>
    private void InitializeBlackScreen()
    {
        if(_trCanvas == null){
            return;
        }
        
        var tfBlackScreen = _trCanvas.Find("Black Screen");
        if(tfBlackScreen != null){
            _blackScreen = tfBlackScreen.gameObject;
            if(_blackScreen != null){
                _imgBlackScreen = _blackScreen.GetComponent<Image>();
                _blackScreen.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// The reversing icon and invincible mark start hidden. The reversing and invincibility event
    /// handlers switch them later.
    /// </summary>
    private void InitializeFloatingMarks()
    {
        if(_trCanvas3D == null){
            return;
        }
        
        var tfReversing = _trCanvas3D.Find("Reversing");
        if(tfReversing != null){
            _reversingIcon = tfReversing.gameObject;
            if(_reversingIcon != null){
                _reversingIcon.SetActive(false);
            }
        }
        var tfInvincibleMark = _trCanvas3D.Find("Invincible Mark");
        if(tfInvincibleMark != null){
            _invincibleMark = tfInvincibleMark.gameObject;
            if(_invincibleMark != null){
                _invincibleMark.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Fades the black screen from transparent to opaque over duration seconds of scaled time and
    /// sets _fadeInProcess while the loop runs. It is started by name so the event handlers can
    /// stop it with StopCoroutine by name.
    /// </summary>
    IEnumerator FadeIn(float duration)
    {
        if(_blackScreen == null){
            yield break;
        }
        if(_imgBlackScreen == null){
            yield break;
        }
        
        _fadeInProcess = true;
        
        Color color = _imgBlackScreen.color;
        color.a = 0.0f;
        _imgBlackScreen.color = color;
        
        _blackScreen.SetActive(true);
        
        float ratio = 0.0f;
        float timeElapsed = 0.0f;
        // The ratio grows by frame time. For example, with 0.5 s at 60 frames per second it
        // reaches 1 after about 30 frames. A duration of 0 gives an infinite ratio, which clamps
        // to full alpha after one frame.
        while(ratio < 1.0f){
            timeElapsed += Time.deltaTime;
            ratio = timeElapsed / duration;
            
            color.a = Mathf.Clamp01(ratio);
            _imgBlackScreen.color = color;
            
            yield return null;
        }
        
        color.a = 1.0f;
        _imgBlackScreen.color = color;
        
        _fadeInProcess = false;
    }
    
    /// <summary>
    /// Fades the black screen from opaque to transparent and then deactivates it so it no longer
    /// covers the UI. Like FadeIn, it is started and stopped by name.
    /// </summary>
    IEnumerator FadeOut(float duration)
    {
        if(_blackScreen == null){
            yield break;
        }
        if(_imgBlackScreen == null){
            yield break;
        }
        
        Color color = _imgBlackScreen.color;
        color.a = 1.0f;
        _imgBlackScreen.color = color;
        
        _blackScreen.SetActive(true);
        
        float ratio = 0.0f;
        float timeElapsed = 0.0f;
        // The loop stops once 90 percent of the duration has passed, and alpha then jumps from
        // about 0.1 to 0. For example, with 2.5 s the loop ends near 2.25 s.
        while(ratio < 0.9f){
            timeElapsed += Time.deltaTime;
            ratio = timeElapsed / duration;
            
            color.a = Mathf.Clamp01(1.0f - ratio);
            _imgBlackScreen.color = color;
            
            yield return null;
        }
        
        color.a = 0.0f;
        _imgBlackScreen.color = color;
        
        _blackScreen.SetActive(false);
    }
    
    /// <summary>
    /// Runs the end-of-game sequence in order: hide the skill button and first-game-over panel,
    /// notify and hide the in-game GUI, clear particles, render the game camera once into the
    /// GameOver render texture, then show and start the result panel and stop the game camera.
    /// </summary>
    IEnumerator GameOverProcess()
    {
        if(_skillButton != null){
            _skillButton.SetActive(false);
        }
        if(_ingameFirstGameOver != null){
            _ingameFirstGameOver.SetActive(false);
        }

        DispatchOnEndGameEvent();

        ClearParticles();

        // WaitForEndOfFrame resumes after the current frame has been rendered, so the manual
        // Render below happens outside the normal camera pass.
        yield return new WaitForEndOfFrame();

        // In Game Over 이미지를 렌더링
        RenderTexture texture = Resources.Load<RenderTexture>("Textures/GameOver");
        // When Resources has no RenderTexture at Textures/GameOver, the capture and its extra
        // frame are skipped and the result is shown straight away.
        if(texture != null){
            Camera gameCamera = CoreManager.Instance.GameCamera;
            if(gameCamera != null){
                gameCamera.targetTexture = texture;
                gameCamera.Render();
                
                // The copied region is fixed at 512 by 295 pixels, read from the GameOver render
                // texture. Nothing else in this method uses the Texture2D after the pixels are
                // read, so it is destroyed at once.
                Texture2D image_2d = new Texture2D(512, 295, TextureFormat.ARGB32, false);
                RenderTexture.active = texture;
                image_2d.ReadPixels(new Rect(0.0f, 0.0f, 512.0f, 295.0f), 0, 0);
                // The camera's target and the active render texture are reset to null, so later
                // frames render to the screen again.
                gameCamera.targetTexture = null;
                RenderTexture.active = null;
                Destroy(image_2d);
            }

            // Waits one frame after the capture before the result panel is shown.
            yield return null;
        }
        
        if(_ingameResult != null){
            _ingameResult.SetActive(true);
        }

        if(_ctrlIngameResult != null){
            _ctrlIngameResult.StartProcess();
        }

        // The game camera is stopped last, after the result panel has started.
        var camera_ctrl = CoreManager.Instance.GameCameraController;
        if(camera_ctrl != null){
            camera_ctrl.StopCamera();
        }
    }
    
    private void InitializeDamagedOutline()
    {
        if(_trCanvas == null){
            return;
        }
        
        var tfLowDamagedOutline = _trCanvas.Find("InGame/Outlines/Low Damaged Outline");
        if(tfLowDamagedOutline != null){
            _lowDamagedOutline = tfLowDamagedOutline.gameObject;
            if(_lowDamagedOutline != null){
                _imgLowDamagedOutline = _lowDamagedOutline.GetComponent<Image>();
            }
        }
        
        var tfHighDamagedOutline = _trCanvas.Find("InGame/Outlines/High Damaged Outline");
        if(tfHighDamagedOutline != null){
            _highDamagedOutline = tfHighDamagedOutline.gameObject;
            if(_highDamagedOutline != null){
                _imgHighDamagedOutline = _highDamagedOutline.GetComponent<Image>();
            }
        }

        var tfDangerOutline = _trCanvas.Find("InGame/Outlines/Danger Outline");
        if(tfDangerOutline != null){
            _dangerOutline = tfDangerOutline.gameObject;
            if(_dangerOutline != null){
                _iccDanger = _dangerOutline.GetComponent<ImageColorChanger>();
            }
        }
    }
    
    /// <summary>
    /// Takes an HP_Bar_01 from the pool, attaches it to owner with the given offset and records it
    /// under the owner's instance ID. Each owner may hold only one bar at a time, because
    /// Dictionary.Add throws on a key that is already present.
    /// </summary>
    public void CreateHealthBar(GameObject owner, Vector2 Offset)
    {
        if(owner == null){
            return;
        }
        
        GameObject float_hp = ObjectPoolManager.Instance.GetGameObject("HP_Bar_01");
        if(float_hp == null){
            return;
        }
        FloatingHealthBar ctrlHP = float_hp.GetComponent<FloatingHealthBar>();
        if(ctrlHP == null){
            // An object without FloatingHealthBar is destroyed rather than returned to the pool,
            // so it is not handed out again.
            Destroy(float_hp);
            return;
        }
        
        ctrlHP.Owner = owner;
        ctrlHP.Offset = Offset;
        ctrlHP.OnUsed(_trCanvas3D);
        
        // 추가
        if(_floatingHealthBars != null){
            // Keyed by owner.GetInstanceID(). RemoveHealthBar must be called with that same ID to
            // return the bar to the pool.
            _floatingHealthBars.Add(owner.GetInstanceID(), float_hp);
        }
    }

    /// <summary>
    /// Returns the bar to the pool and drops its entry. An unknown ID does nothing, so repeated
    /// calls for the same owner are harmless.
    /// </summary>
    public void RemoveHealthBar(int instance_id)
    {
        if(_floatingHealthBars == null){
            return;
        }

        GameObject float_hp = null;
        if(_floatingHealthBars.TryGetValue(instance_id, out float_hp)){
            ObjectPoolManager.Instance.ReturnGameObject(float_hp);
            _floatingHealthBars.Remove(instance_id);
        }
    }
    
    #region 

    /// <summary>
    /// World-space variant: takes a Money_Particle_01 from the pool, sets Mode3D together with
    /// SourceLocation3D, adds a random spread direction inside the unit circle and parents it under
    /// the particle rect.
    /// </summary>
    private void CreateMoneyParticle(MoneyType money_type, MoneySourceType money_source, int amount, int grade, Vector3 location_3d)
    {
        GameObject money = ObjectPoolManager.Instance.GetGameObject("Money_Particle_01");
        if(money == null){
            return;
        }
        RectTransform rttrMoney = money.transform as RectTransform;
        InGameMoneyParticle ctrlMoney = money.GetComponent<InGameMoneyParticle>();
        if(rttrMoney == null || ctrlMoney == null){
            // Objects lacking a RectTransform or InGameMoneyParticle are destroyed instead of
            // being pooled again.
            Destroy(money);
            return;
        }
        
        ctrlMoney.Category = money_type;
        ctrlMoney.SourceType = money_source;
        ctrlMoney.Mode3D = true;
        ctrlMoney.Reward = amount;
        ctrlMoney.Grade = grade;
        ctrlMoney.SourceLocation3D = location_3d;
        ctrlMoney.SpreadDirection = Random.insideUnitCircle;
        ctrlMoney.OnUsed(_rttrParticles);
        // The scale is forced back to one after OnUsed has placed the particle under
        // _rttrParticles.
        rttrMoney.localScale = Vector3.one;
    }

    /// <summary>
    /// Screen-space variant: identical apart from clearing Mode3D and setting SourceLocation2D.
    /// </summary>
    private void CreateMoneyParticle(MoneyType money_type, MoneySourceType money_source, int amount, int grade, Vector2 location_2d)
    {
        GameObject money = ObjectPoolManager.Instance.GetGameObject("Money_Particle_01");
        if(money == null){
            return;
        }
        RectTransform rttrMoney = money.transform as RectTransform;
        InGameMoneyParticle ctrlMoney = money.GetComponent<InGameMoneyParticle>();
        if(rttrMoney == null || ctrlMoney == null){
            Destroy(money);
            return;
        }
        
        ctrlMoney.Category = money_type;
        ctrlMoney.SourceType = money_source;
        ctrlMoney.Mode3D = false;
        ctrlMoney.Reward = amount;
        ctrlMoney.Grade = grade;
        ctrlMoney.SourceLocation2D = location_2d;
        ctrlMoney.SpreadDirection = Random.insideUnitCircle;
        ctrlMoney.OnUsed(_rttrParticles);
        rttrMoney.localScale = Vector3.one;
    }
    #endregion

    #region 
    /// <summary>
    /// Unlike the money particles, a pooled viewer object without its controller is not destroyed.
    /// Its settings and OnUsed are simply skipped, and only the scale is reset.
    /// </summary>
    private void CreateViewerParticle(int grade, int amount, Vector3 location_3d)
    {
        GameObject viewer = ObjectPoolManager.Instance.GetGameObject("Viewer_Particle_01");
        if(viewer == null){
            return;
        }
        RectTransform rttrViewer = viewer.transform as RectTransform;
        InGameViewerParticle ctrlViewer = viewer.GetComponent<InGameViewerParticle>();
        if(ctrlViewer != null){
            ctrlViewer.Reward = amount;
            ctrlViewer.Grade = grade;
            ctrlViewer.SourceLocation3D = location_3d;
            
            ctrlViewer.OnUsed(_rttrParticles);
        }
        if(rttrViewer != null){
            rttrViewer.localScale = Vector3.one;
        }
    }
    #endregion
    
    // 로비 시작
    IEnumerator LobbyEnterProcess(bool initial)
    {
        // Enters the garage when the lobby opens: initial is true after first loading and false
        // after returning from a game. No previous menu's OnExit is called, and the menu-change
        // event always reports None as the previous menu.
        if(_onMenuMove){
            yield break;
        }
        
        if(_ctrlLobbyGarage == null){
            yield break;
        }
        
        _onMenuMove = true;
        
        // 배경 변경
        if(_ctrlBasecamp != null){
            yield return StartCoroutine(_ctrlBasecamp.RoomChangeProcess(LobbyMenuType.Garage));
        }
        
        SendMenuChangeEvent(LobbyMenuType.None, LobbyMenuType.Garage);
        
        if(_ctrlLobbyMainMenu != null){
            _ctrlLobbyMainMenu.ShowPanel();
        }
        
        // The main menu is shown before this pause, and the garage is entered only after it.
        yield return new WaitForSeconds(0.3f);

        // 메뉴 변경
        _currentLobbyMenu = _ctrlLobbyGarage;
        _currentLobbyMenu.OnEnter();

        // The brand selection event is queued one frame after the garage's OnEnter, for the
        // vehicle CoreManager currently holds.
        yield return null;

        SendBrandSelectionEvent();

        yield return new WaitForSeconds(0.1f);

        // 로비 첫 진입이었다면 자동으로 인증 시도
        if(initial){

            // 이미 인증 된 경우는 skip
            // 자동이기 때문에 이미 된 다음에 시도해도 popup 창이 뜬다 
            // 따라서 이미 인증 된 경우를 방지 
            if(!Social.localUser.authenticated){
                // Authentication is attempted only on the first lobby entry and only when not yet
                // authenticated. Achievements are loaded only when it succeeds.
                Social.localUser.Authenticate(delegate(bool success){
                    if(success){
                        CoreManager.Instance.LoadAchievements();
                    }
                });
            }
        }

        // _onMenuMove is cleared only at the very end, so no menu switch can start during the room
        // change, the waits or the authentication request.
        _onMenuMove = false;
     }

    // 게임에서 로비로 돌아온 경우 
    IEnumerator MoveToGarageProcess()
    {
        // Shared switch pattern: guard, mark busy, jump the camera, exit the current menu, queue
        // the change event, wait for the room change, then enter the target menu and hold briefly
        // before clearing the busy flag. Stopping early because the target is null leaves the flag
        // unset.
        if(_onMenuMove){
            yield break;
        }
        
        if(_ctrlLobbyGarage == null){
            yield break;
        }
        
        _onMenuMove = true;

        // Camera 이동
        LobbyCameraController camera = CoreManager.Instance.LobbyCameraController;
        if(camera != null){
            // The camera jumps before the old menu's OnExit, so the exit runs with the camera
            // already at the new node.
            camera.MoveToNodeImmediately(LobbyCameraController.NodeType.Garage);
        }

        // 사용했던 메뉴의 OnExit 호출
        LobbyMenuType prevMenuType = LobbyMenuType.None;
        if(_currentLobbyMenu != null){
            prevMenuType = _currentLobbyMenu.GetMenuType();
            _currentLobbyMenu.OnExit();
        }

        // The event carries the menu being left. For example, coming from the studio it reports
        // Studio to Garage; with no menu yet it reports None.
        SendMenuChangeEvent(prevMenuType, LobbyMenuType.Garage);
        
        // 배경 변경
        if(_ctrlBasecamp != null){
            yield return StartCoroutine(_ctrlBasecamp.RoomChangeProcess(LobbyMenuType.Garage));
        }
        
        // 메뉴 변경
        _currentLobbyMenu = _ctrlLobbyGarage;
        _currentLobbyMenu.OnEnter();

        // _existsPickedCar is set by the acquired-vehicle event and cleared at game start. It is
        // consumed here, so a vehicle obtained elsewhere gets one brand-selection event on the
        // next return to the garage.
        if(_existsPickedCar){
            _existsPickedCar = false;
            SendBrandSelectionEvent();
        }
        
        // The 0.1 s hold keeps _onMenuMove set, so input in that window cannot start another
        // switch.
        yield return new WaitForSeconds(0.1f);
        
        _onMenuMove = false;
    }
    
    /// <summary>
    /// Same sequence as MoveToGarageProcess for the studio node, room and menu, followed by a 0.5 s
    /// hold before other switches are accepted.
    /// </summary>
    IEnumerator MoveToBroadcastingProcess()
    {
        if(_onMenuMove){
            yield break;
        }
        
        if(_ctrlLobbyBroadcasting == null){
            yield break;
        }
        
        _onMenuMove = true;
        
        // Camera 이동
        LobbyCameraController camera = CoreManager.Instance.LobbyCameraController;
        if(camera != null){
            camera.MoveToNodeImmediately(LobbyCameraController.NodeType.Studio);
        }
        
        // 사용했던 메뉴의 OnExit 호출
        LobbyMenuType prevMenuType = LobbyMenuType.None;
        if(_currentLobbyMenu != null){
            prevMenuType = _currentLobbyMenu.GetMenuType();
            _currentLobbyMenu.OnExit();
        }

        SendMenuChangeEvent(prevMenuType, LobbyMenuType.Studio);
        
        // 배경 변경
        if(_ctrlBasecamp != null){
            yield return StartCoroutine(_ctrlBasecamp.RoomChangeProcess(LobbyMenuType.Studio));
        }
        
        // 메뉴 변경
        _currentLobbyMenu = _ctrlLobbyBroadcasting;
        _currentLobbyMenu.OnEnter();
        
        // Wait a time
        yield return new WaitForSeconds(0.5f);
        
        _onMenuMove = false;
    }
    
    // 배달 => 치킨 매니아
    IEnumerator MoveToDeliveryProcess()
    {
        // Same sequence for the delivery node, room and menu. MoveToDelivery starts it only while
        // the moving mart is open.
        if(_onMenuMove){
            yield break;
        }
        
        if(_ctrlLobbyDelivery == null){
            yield break;
        }
        
        _onMenuMove = true;
        
        // Camera 이동
        LobbyCameraController camera = CoreManager.Instance.LobbyCameraController;
        if(camera != null){
            camera.MoveToNodeImmediately(LobbyCameraController.NodeType.Delivery);
        }
        
        // 사용했던 메뉴의 OnExit 호출
        LobbyMenuType prevMenuType = LobbyMenuType.None;
        if(_currentLobbyMenu != null){
            prevMenuType = _currentLobbyMenu.GetMenuType();
            _currentLobbyMenu.OnExit();
        }

        SendMenuChangeEvent(prevMenuType, LobbyMenuType.Delivery);

        // 배경 변경
        if(_ctrlBasecamp != null){
            yield return StartCoroutine(_ctrlBasecamp.RoomChangeProcess(LobbyMenuType.Delivery));
        }
        
        // 메뉴 변경
        _currentLobbyMenu = _ctrlLobbyDelivery;
        _currentLobbyMenu.OnEnter();
        
        // Wait a time
        yield return new WaitForSeconds(0.5f);
        
        _onMenuMove = false;
    }

    // 차량샵
    IEnumerator MoveToVehicleShopProcess()
    {
        // Same sequence for the vehicle-shop node, room and menu, with a 0.5 s hold.
        if(_onMenuMove){
            yield break;
        }
        
        if(_ctrlLobbyVehicleShop == null){
            yield break;
        }
        
        _onMenuMove = true;
        
        // Camera 이동
        LobbyCameraController camera = CoreManager.Instance.LobbyCameraController;
        if(camera != null){
            camera.MoveToNodeImmediately(LobbyCameraController.NodeType.VehicleShop);
        }
        
        // 사용했던 메뉴의 OnExit 호출
        LobbyMenuType prevMenuType = LobbyMenuType.None;
        if(_currentLobbyMenu != null){
            prevMenuType = _currentLobbyMenu.GetMenuType();
            _currentLobbyMenu.OnExit();
        }
        
        SendMenuChangeEvent(prevMenuType, LobbyMenuType.VehicleShop);

        // 배경 변경
        if(_ctrlBasecamp != null){
            yield return StartCoroutine(_ctrlBasecamp.RoomChangeProcess(LobbyMenuType.VehicleShop));
        }
        
        // 메뉴 변경
        _currentLobbyMenu = _ctrlLobbyVehicleShop;
        _currentLobbyMenu.OnEnter();
        
        // Wait a time
        yield return new WaitForSeconds(0.5f);
        
        _onMenuMove = false;
    }
    
    /// <summary>
    /// Waits duration seconds measured with unscaledDeltaTime, so it keeps counting when
    /// Time.timeScale is zero. It ends on the first frame where the total reaches the duration. A
    /// duration of zero or less yields no frames.
    /// </summary>
    IEnumerator WaitForSeconds(float duration)
    {
        float timeElapsed = 0.0f;
        while(timeElapsed < duration){
            timeElapsed += Time.unscaledDeltaTime;
            yield return null;
        }
    }
    
    /// <summary>
    /// Shows a hit outline only for negative variations, picking the low outline for small hits and
    /// the high one for larger hits. It then holds the outline fully opaque and fades it out over
    /// 0.5 s.
    /// </summary>
    IEnumerator DamagedOutlineProcess(int damage)
    {
        if(damage >= 0){
            yield break;
        }
        
        // 기존의 아웃라인 비활성화
        if(_lowDamagedOutline != null){
            _lowDamagedOutline.SetActive(false);
        }
        if(_highDamagedOutline != null){
            _highDamagedOutline.SetActive(false);
        }

        // 활성화 할 아웃라인
        GameObject go = null;
        Image img  = null;
        // Hits down to -14 use the low outline, and -15 or below use the high one. For example,
        // -10 shows low and -20 shows high.
        if(damage > -15){
            go = _lowDamagedOutline;
            img = _imgLowDamagedOutline;
        }else{
            go = _highDamagedOutline;
            img = _imgHighDamagedOutline;
        }
        
        if(go == null || img == null){
            yield break;
        }
        
        go.SetActive(true);
        img.color = Color.white;
        
        // The outline stays at full white for 1.4 s before the fade starts.
        yield return new WaitForSeconds(1.4f);
        
        float hideTime = 0.5f;
        float min = 0.0f;
        float max = 1.0f;
        float timer = 0.0f;
        float ratio = 0.0f;
        Color color = img.color;
        
        // Lerp clamps its factor, so a ratio past 1 on the last frame still gives alpha 0. The
        // object is deactivated once the loop ends.
        while(ratio < 1.0f){
            timer += Time.deltaTime;
            ratio = timer / hideTime;
            
            color.a = Mathf.Lerp(max, min, ratio);
            img.color = color;
            
            yield return null;
        }

        go.SetActive(false);
    }

    #region Event Send
    /// <summary>
    /// Queues brand selection for the vehicle CoreManager holds, with MenuMove set and
    /// DefaultSelection cleared. Nothing is sent when there is no vehicle data or no pooled event.
    /// </summary>
    private void SendBrandSelectionEvent()
    {
        GDEVehicleData vehicle_data = CoreManager.Instance.CurrentVehicleData;
        if(vehicle_data == null){
            return;
        }
                
        EvntLobbySelectBrand e = EventManager.Instance.GetEvent<EvntLobbySelectBrand>();
        if(e == null){
            return;
        }

        e.MenuMove = true;
        e.DefaultSelection = false;
        e.SelectedVehicleKey = vehicle_data.Key;
        e.IconIndex = vehicle_data.icon_index;
        e.BrandKey = vehicle_data.brand;

        EventManager.Instance.QueueEvent(e);
    }

    /// <summary>
    /// Fills and queues the lobby menu-change event. Every menu switch calls it after OnExit and
    /// before waiting for the room change.
    /// </summary>
    private void SendMenuChangeEvent(LobbyMenuType prev_type, LobbyMenuType current_type)
    {
        EvntLobbyMenuChange e = EventManager.Instance.GetEvent<EvntLobbyMenuChange>();
        if(e == null){
            return;
        }

        e.PrevMenuType = prev_type;
        e.CurrentMenuType = current_type;

        EventManager.Instance.QueueEvent(e);
    }
    #endregion

    #region Event Receive

    /// <summary>
    /// Only viewer items produce an effect, with Data.int_1 passed as the grade and Data.int_2 as
    /// the amount. Other item types are ignored here.
    /// </summary>
    private void OnEvent(EvntGameGetMapItem e)
    {
        switch(e.Type){
        case ItemType.Viewer:
            CreateViewerParticle(e.Data.int_1, e.Data.int_2, e.Position);
            break;
        }
    }

    private void OnEvent(EvntGameObtainMoney e)
    {
        // Splits the amount into pieces of 10, 5 and 1, with grades 2, 1 and 0. For example, 27
        // gives 2 tens, leaving 7, which gives 1 five and 2 ones, so five particles in total. Zero
        // or negative amounts make no loop run, because C# integer division truncates toward zero.
        int num_of_ten_piece = e.Amount / 10;
        int remain = e.Amount % 10;
        int num_of_five_piece = remain / 5;
        int num_of_one_piece = remain % 5;
        
        // World sources spawn at the 3D location. Any other source uses the 2D location.
        switch(e.Source){
        case EvntGameObtainMoney.LocationType.World:
            for(int i = 0; i < num_of_ten_piece; ++i){
                CreateMoneyParticle(e.Type, e.MoneySource, 10, 2, e.Location3D);
            }
            for(int i = 0; i < num_of_five_piece; ++i){
                CreateMoneyParticle(e.Type, e.MoneySource, 5, 1, e.Location3D);
            }   
            for(int i = 0; i < num_of_one_piece; ++i){
                CreateMoneyParticle(e.Type, e.MoneySource, 1, 0, e.Location3D);
            }
            break;
        default:
            for(int i = 0; i < num_of_ten_piece; ++i){
                CreateMoneyParticle(e.Type, e.MoneySource, 10, 2, e.Location2D);
            }
            for(int i = 0; i < num_of_five_piece; ++i){
                CreateMoneyParticle(e.Type, e.MoneySource, 5, 1, e.Location2D);
            }   
            for(int i = 0; i < num_of_one_piece; ++i){
                CreateMoneyParticle(e.Type, e.MoneySource, 1, 0, e.Location2D);
            }
            break;
        }
    }

    /// <summary>
    /// Start shows the loading screen. End hides it, shows the lobby, handles user-name
    /// registration and starts both the black-screen fade-out and the first garage entry.
    /// </summary>
    private void OnEvent(EvntGameInitialLoading e)
    {
        switch(e.Phase){
            case EvntGameInitialLoading.PhaseType.Start:
                if(_loadingScreen != null){
                    _loadingScreen.SetActive(true);
                }
                break;
            case EvntGameInitialLoading.PhaseType.End:
                if(_loadingScreen != null){
                    _loadingScreen.SetActive(false);
                }
                if(_lobby != null){
                    _lobby.SetActive(true);
                }

                // 유저네임을 설정하지 않은 경우
                UserBehaviourCheckType ubct = UserBehaviourCheckType.RegisterUserName;
                // The name panel opens only if registration was never done. Otherwise CoreManager
                // is asked to re-register only when its RegisteredUserName flag is false.
                if(!CoreManager.Instance.IsDoneUserBehaviour(ubct)){
                    if(_ctrlLobbyUserName != null){
                        _ctrlLobbyUserName.ShowPanel();
                    }
                }else{
                    // 유저네임 재등록이 필요한지 먼저 검사
                    if(!CoreManager.Instance.RegisteredUserName){
                        // 약관 동의를 진행하면서 추가된
                        // 유저네임 재등록 권장을 처리하는 부분입니다. 
                        CoreManager.Instance.ReregisterUserName();
                    }
                }

                // Started by name so that later game-start and return-to-lobby events can stop it
                // with StopCoroutine by name.
                StartCoroutine("FadeOut", 0.5f);
                StartCoroutine(LobbyEnterProcess(true));
                break;
        }
    }

    /// <summary>
    /// Start fades to black over 0.5 s. Done fades back out over 2.5 s while the in-game GUI,
    /// controls, result and first-game-over panels are hidden and the lobby is entered again
    /// without authentication.
    /// </summary>
    private void OnEvent(EvntGameReturnToLobbyProcess e)
    {
        // Both fades are stopped first so two coroutines never write the black screen's alpha at
        // once. StopCoroutine with a name affects only coroutines started with a name.
        StopCoroutine("FadeOut");
        StopCoroutine("FadeIn");
        switch(e.Phase){
            case EvntGameReturnToLobbyProcess.PhaseType.Start:
                StartCoroutine("FadeIn", 0.5f);
                break;
            case EvntGameReturnToLobbyProcess.PhaseType.Done:
                StartCoroutine("FadeOut", 2.5f); 
                HideInGameGUI();
                HideControl();    
                         
                if(_ingameResult != null){
                    _ingameResult.SetActive(false);
                }

                if(_ingameFirstGameOver != null){
                    _ingameFirstGameOver.SetActive(false);
                }

                if(_lobby != null){
                    _lobby.SetActive(true);
                }
                
                StartCoroutine(LobbyEnterProcess(false));
                break;
        }    
    }

    /// <summary>
    /// Only the End phase is handled. It hides the first-game-over panel so play can continue.
    /// </summary>
    private void OnEvent(EvntGameRevivalProcess e)
    {
        switch(e.Phase){
            case EvntGameRevivalProcess.PhaseType.End:
                if(_ingameFirstGameOver != null){
                    _ingameFirstGameOver.SetActive(false);
                }
                break;
        }
    }

    /// <summary>
    /// Start fades to black. Done hides the lobby, fades out over 1.5 s, shows the in-game root and
    /// GUI entries with their controls, and starts the steering tutorial on a player's first game.
    /// </summary>
    private void OnEvent(EvntGameStartProcess e)
    {
        switch(e.Phase){
            case EvntGameStartProcess.PhaseType.Start:
                // Cleared here so a vehicle picked earlier in the lobby does not trigger brand
                // selection on the next return to the garage.
                _existsPickedCar = false;
                StopCoroutine("FadeOut");
                StopCoroutine("FadeIn");
                StartCoroutine("FadeIn", 0.5f);
                break;
            case EvntGameStartProcess.PhaseType.Done:
                if(_ctrlLobbyMainMenu != null){
                    _ctrlLobbyMainMenu.HideChildPanels();
                }
                if(_ctrlLobbyVehicleInfo != null){
                    _ctrlLobbyVehicleInfo.HideChildPanels();
                }
                if(_ctrlLobbyPlatform != null){
                    _ctrlLobbyPlatform.HidePanel();
                }
                
                if(_lobby != null){
                    _lobby.SetActive(false);
                }
                
                StartCoroutine("FadeOut", 1.5f);
                
                if(_ingameFirstGameOver != null){
                    _ingameFirstGameOver.SetActive(false);
                }
                if(_ingame != null){
                    _ingame.SetActive(true);
                }
                
                // In-Game GUI미리 활성화
                DispatchOnStartGameEvent();
                
                // Chooses the touch or joystick input from the saved control option.
                ShowControl();

                // 첫 게임진행 시 튜토리얼
                Common.UserBehaviourCheckType ubct = UserBehaviourCheckType.Tutorial_Ingame_Steering;
                // The tutorial runs without pause and after a 0.5 s delay, and only while its
                // user-behaviour check is not done.
                if(!CoreManager.Instance.IsDoneUserBehaviour(ubct))
                {
                    if(_ctrlTutorial != null){
                        _ctrlTutorial.ShowTutorial(ubct, false, 0.5f);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// The game-over sequence runs as a coroutine because it waits for the end of the frame to
    /// capture the camera image.
    /// </summary>
    private void OnEvent(EvntGameOver e)
    {
        StartCoroutine(GameOverProcess());
    }

    /// <summary>
    /// Shows the first-game-over panel and starts its controller's sequence. The revival End phase
    /// or game start hides it again.
    /// </summary>
    private void OnEvent(EvntGameOverFirst e)
    {
        if(_ingameFirstGameOver != null){
            _ingameFirstGameOver.SetActive(true);
        }
        if(_ctrlIngameFirstGameOver != null){
            _ctrlIngameFirstGameOver.StartProcess();
        }
    }

    /// <summary>
    /// Spawns a pooled floating viewer increment under the 3D canvas with the event's variation. An
    /// object without its controller is destroyed.
    /// </summary>
    private void OnEvent(EvntGameUpdateViewerIncrement e)
    {
        GameObject float_viewer = ObjectPoolManager.Instance.GetGameObject("Floating_Viewer_Increment_01");
        if(float_viewer == null){
            return;
        }
        InGameFloatingViewerIncrement ctrl = float_viewer.GetComponent<InGameFloatingViewerIncrement>();
        if(ctrl == null){
            Destroy(float_viewer);
            return;
        }
        
        // 값 설정
        ctrl.Variation = e.Variation;

        ctrl.OnUsed(_trCanvas3D);
    }

    /// <summary>
    /// Only records that a vehicle was obtained. The next MoveToGarageProcess reads and clears this
    /// flag.
    /// </summary>
    private void OnEvent(EvntLobbyAcquiredVehicle e)
    {
        _existsPickedCar = true;
    }

    /// <summary>
    /// The mark follows the event only when Auto is set. Events without Auto leave the mark
    /// unchanged.
    /// </summary>
    private void OnEvent(EvntPlayerInvincible e)
    {
        // 플레이어가 혼자 인식하고 변경하는 경우
        if(e.Auto && _invincibleMark != null){
            _invincibleMark.SetActive(e.Invincible);
        }
    }

    /// <summary>
    /// Negative variations restart the hit outline, and the danger outline follows a fixed health
    /// threshold of 30.
    /// </summary>
    private void OnEvent(EvntPlayerUpdateHealth e)
    {
        // DamagedOutlineProcess is started by name, so the running instance can be stopped first.
        // A new hit therefore replaces the fading outline instead of running two fades.
        if(e.Variation < 0){
            StopCoroutine("DamagedOutlineProcess");
            StartCoroutine("DamagedOutlineProcess", e.Variation);
        }

        if(_dangerOutline != null && _iccDanger != null){
            // Health above 30 stops an active danger effect, and 30 or below starts an inactive
            // one. For example, 25 starts it, a further drop to 10 leaves it running, and 40 stops
            // it.
            if(e.Health > 30.0f && _iccDanger.Activated){
                _iccDanger.StopProcess();
                _dangerOutline.SetActive(false);
            }
            else if( e.Health <= 30.0f && !_iccDanger.Activated){
                _dangerOutline.SetActive(true);
                _iccDanger.StartProcess();
            }
        }
    }

    /// <summary>
    /// Same pooled floating pattern as the viewer increment, using the skill increment prefab and
    /// its variation.
    /// </summary>
    private void OnEvent(EvntPlayerUpdateSkillCount e)
    {
        GameObject float_skill = ObjectPoolManager.Instance.GetGameObject("Floating_Skill_Increment_01");
        if(float_skill == null){
            return;
        }
        InGameFloatingSkillRegen ctrl = float_skill.GetComponent<InGameFloatingSkillRegen>();
        if(ctrl == null){
            Destroy(float_skill);
            return;
        }
        
        // 값 설정
        ctrl.Variation = e.Variation;
        
        ctrl.OnUsed(_trCanvas3D);
    }

    /// <summary>
    /// Start shows the reversing icon. Any other phase lets a GUIBlinkEffect schedule the hide
    /// through ReserveDisable, or hides the icon at once when there is no blink component.
    /// </summary>
    private void OnEvent(EvntVehicleReversing e)
    {
        switch(e.Phase){
        case EvntVehicleReversing.PhaseType.Start:
            _reversingIcon.SetActive(true);
            break;
        default:
            GUIBlinkEffect blink = _reversingIcon.GetComponent<GUIBlinkEffect>();
            if(blink != null){
                blink.ReserveDisable();
            }else{
                _reversingIcon.SetActive(false);
            }
            break;
        }
    }
    #endregion
}
