/*
 * Drives the lobby panel that shows one platform's details: the user's viewer record, the base
 * stats with bonuses, a progress gauge with up to six reward slots, the action-category condition
 * icons, a ranking section, and the region background and building. Awake caches every UI
 * reference once by fixed child paths, and Start subscribes to the redeem and platform-activate
 * events. ShowPanel and the platform-activate event both feed a platform key into
 * UpdatePlatformInformation, which refreshes each section from CoreManager data. They also post a
 * ranking request whose reply is parsed as JSON and drawn by UpdateRankingSlots. A StringBuilder
 * shared through ResourceManager is reset before each text is built.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using TMPro;

/// <summary>
/// Every section has an Initialize method run once from Awake and an Update or Show method run on
/// each refresh. An Update method only touches references that its Initialize method resolved, so a
/// missing child object disables that piece of UI instead of throwing.
/// </summary>
public class LobbyPlatform : MonoBehaviour
{
    /// <summary>
    /// Public fields, so Unity serializes them and they can be set per instance in the Inspector.
    /// </summary>
    public float ShowAlphaSpeed;
    public float HideAlphaSpeed;
    public float ExpandSpeed;
    public float StartScale;
    public float ExpandScale;
    public float ContractSpeed;
    public float HideExpandSpeed;
    public float HideExpandScale;

    /// <summary>
    /// Resolved in Awake from fixed child paths. Any path that is not found leaves its field null,
    /// and every later use checks for null before touching it.
    /// </summary>
    private GameObject _panel;
    private GameObject _background;
    private GameObject _gameStartText;
    private GameObject _entranceFee;
    private GameObject _redeemCircle;
    private GameObject _brandNewPlatformIcon;

    private RectTransform _rttrPanel;
    private Button _btnGameStart;
    private TextMeshProUGUI _txtEntranceFee;
    private TextMeshProUGUI _txtViewerRecord;

    private Image _imgPlatformTitle;
    private TextMeshProUGUI _txtViewerIncrement;
    private TextMeshProUGUI _txtMaxViewers;
    private TextMeshProUGUI _txtCommission;

    /// <summary>
    /// Keyed by slot number 1 to 6, matching the "Slot {n}" child names and the reward_n columns of
    /// the platform data. A slot whose child object is absent has no entry.
    /// </summary>
    private Dictionary<int, ProgressRewardGUI> _progressRewards;
    private RectTransform _rttrProgressSlider;
    private RectTransform _rttrProgressGauge;
    /// <summary>
    /// Full gauge size read once in InitializeProgressRewards, before UpdateProgress resizes the
    /// gauge. Widths are always computed as a fraction of this stored value, never of the current
    /// size, so repeated updates don't shrink the gauge step by step.
    /// </summary>
    private Vector2 _kDefaultProgressGaugeSize;
    private TextMeshProUGUI _txtProgressCount;

    /// <summary>
    /// One condition display each for Attention, Devastator and Criminal. Each holds three
    /// GameObject slots, filled in Awake from the "Good" children 1 to 3.
    /// </summary>
    private Common.APConditionGUI _conditionAttention;
    private Common.APConditionGUI _conditionDevastator;
    private Common.APConditionGUI _conditionCriminal;

    // 랭킹 데이터가 없다면 이 것을 활성화.
    private GameObject _noRankingData;

    // 랭킹을 읽어오는 경우 이 것을 활성화.
    private GameObject _rankingLoading;

    // 나의 랭킹! GUI 묶음
    private RankingGUI _myRankingGUI;

    // 톱 10위 GUI
    private RankingGUI _topRankingGUI;

    // 4개의 랭킹 GUI
    private Dictionary<int, RankingGUI> _rankingGUIContainer;

    // 랭킹 정보
    private MyRankingPacket _rankings;

    // NOTE: 5개의 인덱스 (Dictionary)로 해도 되지만, 생각하기가 직관적이지 않아서 다르게 처리함.
    private List<GameObject> _regions;
    /// <summary>
    /// This list and _regions are filled in Awake with the direct children of their parent objects.
    /// The show methods match a child by its GameObject name: the region key for regions and the
    /// platform key for buildings.
    /// </summary>
    private List<GameObject> _buildings;

    private GameObject _platformSelectionWindow;
    private LobbyPlatformSelection _ctrlPlatformSelection;

    // WWW 전송을 위한 데이타 파라메터
    private Dictionary<string, string> _wwwContainer;

    /// <summary>
    /// Cached widgets of one reward slot. The struct is kept by value in _progressRewards, so it is
    /// built completely before being added.
    /// </summary>
    private struct ProgressRewardGUI
    {
        public GameObject Slot;
        public GameObject Check;
        public GameObject BackLight;
        public GameObject PlatformMark;
        public Image ImgIcon;
        public TextMeshProUGUI TxtViewerCount;
        public TextMeshProUGUI TxtName;
    }

    /// <summary>
    /// Widgets of one ranking row, used for the user's own row, the top row and the four neighbour
    /// rows. As a value type, an unresolved row keeps null members, and callers test Slot and each
    /// text for null.
    /// </summary>
    private struct RankingGUI
    {
        public GameObject Slot;
        public TextMeshProUGUI TxtRank;
        public TextMeshProUGUI TxtName;
        public TextMeshProUGUI TxtScore;
    }

    /// <summary>
    /// Creates the form container first, because SendRequestMyRanking returns early without it. It
    /// then resolves the top-level widgets and runs every section initializer, so all lookups are
    /// finished before Start or any public method uses them.
    /// </summary>
    private void Awake()
    {
        _wwwContainer = new Dictionary<string, string>();

        Transform trPanel = transform.Find("Panel");
        if (trPanel != null)
        {
            _panel = trPanel.gameObject;
            _rttrPanel = trPanel as RectTransform; 
        }

        Transform trBackground = transform.Find("Background");
        if (trBackground != null)
        {
            _background = trBackground.gameObject;
        }

        Transform trBtnGameStart = transform.Find("Panel/Game Start Button");
        if (trBtnGameStart != null)
        {
            _btnGameStart = trBtnGameStart.GetComponent<Button>();
        }

        Transform trGameStartText = transform.Find("Panel/Game Start Button/Text");
        if (trGameStartText != null)
        {
            _gameStartText = trGameStartText.gameObject;
        }

        Transform trEntranceFee = transform.Find("Panel/Game Start Button/Price");
        if (trEntranceFee != null)
        {
            _entranceFee = trEntranceFee.gameObject;
            _txtEntranceFee = trEntranceFee.GetComponent<TextMeshProUGUI>();
        }

        Transform trRedeemCircle = transform.Find("Panel/Game Start Button/Reedeem Circle");
        if (trRedeemCircle != null)
        {
            _redeemCircle = trRedeemCircle.gameObject;
        }

        Transform trNewIcon = transform.Find("Panel/Platform Selection Button/New Icon");
        if (trNewIcon != null)
        {
            _brandNewPlatformIcon = trNewIcon.gameObject;
        }

        // These initializers only look up children and store references; none reads game data.
        // Their order is therefore free, except that each must run before the matching Update or
        // Show method.
        InitializeMyRecords();
        InitializeBasicInformation();
        InitializeProgressRewards();
        InitializeActionProgressInfo();
        InitializeRanking();
        InitializeRegionAndBuilding();
        InitializePlatformSelectionWindow();
    }

    /// <summary>
    /// Runs after every Awake, so the event manager singleton is in place when the listeners are
    /// added. Both handlers can then refresh the button or the whole panel at any time.
    /// </summary>
    private void Start()
    {
        EventManager.Instance.AddListener<EvntGameEndRedeemProcess>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbyPlatformActivate>(OnEvent);
    }
    
    /// <summary>
    /// Opens the main panel and rebuilds it for the current platform. It also clears and
    /// re-requests the ranking and queues an open notification with Open set to true.
    /// </summary>
    public void ShowPanel()
    {
        if (_panel != null)
        {
            _panel.SetActive(true);
        }

        // If there is no current platform, the platform sections keep their last content, but the
        // button, the new-icon and the ranking request still run.
        GameDataEditor.GDEPlatformData platform_data = CoreManager.Instance.GetCurrentPlatformData();
        if (platform_data != null)
        {
            UpdatePlatformInformation(platform_data.Key);
        }

        UpdateGameStartButton();
        UpdatePlatformSelectionButton();

        // 랭킹을 초기화한다.
        SendRequestMyRanking();

        // Queued last, so listeners are notified only after the panel's content has been
        // refreshed.
        SendOpenEvent(true);
    }

    /// <summary>
    /// Queues the close notification first, then resets the panel scale and hides both the panel
    /// and the shared background.
    /// </summary>
    public void HidePanel()
    {
        SendOpenEvent(false);

        if (_rttrPanel != null)
        {
            // Restores scale 1, so the panel does not reopen at whatever scale it was left at.
            _rttrPanel.localScale = Vector3.one;
        }

        if (_panel != null)
        {
            _panel.SetActive(false);
        }

        if (_background != null)
        {
            _background.SetActive(false);
        }
    }

    /// <summary>
    /// Turns on the shared background and the selection window, asks the selection controller to
    /// show its own content, and queues an open notification for the window.
    /// </summary>
    public void ShowPlatformSelectionWindow()
    {
        if (_background != null)
        {
            _background.SetActive(true);
        }

        if (_platformSelectionWindow != null)
        {
            _platformSelectionWindow.SetActive(true);
        }

        if (_ctrlPlatformSelection != null)
        {
            _ctrlPlatformSelection.ShowPanel();
        }

        SendSelectionWindowEvent(true);
    }

    public void HidePlatformSelectionWindow()
    {
        if (_background != null)
        {
            _background.SetActive(false);
        }

        if (_platformSelectionWindow != null)
        {
            _platformSelectionWindow.SetActive(false);
        }

        // Refreshes the "new" badge on the selection button, because opening the window may have
        // changed whether any brand-new platform remains.
        UpdatePlatformSelectionButton();

        SendSelectionWindowEvent(false);
    }

    /// <summary>
    /// Closes one layer per call: the selection window if it is active in the hierarchy, otherwise
    /// the main panel. Closing both therefore takes two calls.
    /// </summary>
    public void HidePanelAutomatically()
    {
        // 플랫폼 선택창이 활성화 상태이면 플랫폼 선택창을 닫음.
        if (_platformSelectionWindow != null && _platformSelectionWindow.activeInHierarchy)
        {
            HidePlatformSelectionWindow();
        }
        // 그렇지 않으면 메인창을 닫음.
        else
        {
            HidePanel();
        }
    }

    /// <summary>
    /// Uses activeInHierarchy, so this reports false while any parent is inactive, even if the
    /// panel itself is set active. A panel that was never resolved also counts as closed.
    /// </summary>
    public bool IsOpenPanel()
    {
        if (_panel != null)
        {
            return _panel.activeInHierarchy;
        }
        return false;
    }

    //----------------------------------------------------------------
    // 플랫폼 레벨 정보
    //----------------------------------------------------------------
    private void UpdatePlatformInformation(string platform_key)
    {
        // Both the user's progress (PlatformInfo) and the static table row (GDEPlatformData) must
        // exist. If either lookup fails, nothing on the panel changes.
        Common.PlatformInfo platform_info;
        if (!CoreManager.Instance.GetPlatformInfo(platform_key, out platform_info))
        {
            return;
        }

        GameDataEditor.GDEPlatformData platform_data = CoreManager.Instance.GetPlatformData(platform_key);
        if (platform_data == null)
        {
            return;
        }

        // Each section reads only the data passed in or looks it up again by platform_key. No step
        // depends on an earlier one, so their order affects only which section is refreshed first.
        UpdateMyRecords(platform_info);
        UpdateBasicInformation(platform_data);
        UpdateProgress(platform_info, platform_data);
        UpdateProgressRewards(platform_info, platform_data);
        UpdateActionProgressInformation(platform_key);
        ShowRegionBackground(platform_key);
        ShowPlatformBuilding(platform_key);
        UpdateGameStartButton();

        if (_imgPlatformTitle != null)
        {
            // The title banner is chosen by the data row's icon_index, not by the platform key.
            Sprite title_sprite = ResourceManager.Instance.GetPlatformTitleBanner(platform_data.icon_index);
            _imgPlatformTitle.sprite = title_sprite;
        }
    }

    /// <summary>
    /// Only the viewer record text is cached; the rest of the record area is static.
    /// </summary>
    private void InitializeMyRecords()
    {
        Transform trTxtViewerRecord = transform.Find("Panel/My Record/Viewer");
        if (trTxtViewerRecord != null)
        {
            _txtViewerRecord = trTxtViewerRecord.GetComponent<TextMeshProUGUI>();
        }
    }

    /// <summary>
    /// Writes the localized label followed by the record. For example, with a ViewerRecord of 12345
    /// it shows the label, a sprite tag and 12345 with digit grouping from the current culture,
    /// such as "12,345".
    /// </summary>
    private void UpdateMyRecords(Common.PlatformInfo platform_info)
    {
        StringBuilder sb = ResourceManager.Instance.StringBuilder;

        if (_txtViewerRecord != null && sb != null)
        {
            string viewer_text = I2.Loc.ScriptLocalization.Get("Lobby/plf_record_viewer");
            sb.Length = 0;
            // Resetting Length is required because the builder is shared, and it still holds text
            // from its last user.
            sb.AppendFormat("{0}: <sprite=12> {1:N0}", viewer_text, platform_info.ViewerRecord);
            _txtViewerRecord.SetText(sb.ToString());
        }
    }

    private void InitializeBasicInformation()
    {
        Transform trTitle = transform.Find("Panel/Basic Information/Title");
        if (trTitle != null)
        {
            _imgPlatformTitle = trTitle.GetComponent<Image>();
        }

        Transform trViewerIncrement = transform.Find("Panel/Basic Information/Viewer Increment");
        if (trViewerIncrement != null)
        {
            _txtViewerIncrement = trViewerIncrement.GetComponent<TextMeshProUGUI>();
        }

        Transform trMaxViewer = transform.Find("Panel/Basic Information/Max Viewer");
        if (trMaxViewer != null)
        {
            _txtMaxViewers = trMaxViewer.GetComponent<TextMeshProUGUI>();
        }

        Transform trCommission = transform.Find("Panel/Basic Information/Commission");
        if (trCommission != null)
        {
            _txtCommission = trCommission.GetComponent<TextMeshProUGUI>();
        }
    }

    /// <summary>
    /// Builds three lines (viewer increment, max viewers and commission), each with the base value
    /// from the data row plus a green bonus suffix when the matching user status is positive. A
    /// null data row or a missing shared builder skips everything.
    /// </summary>
    private void UpdateBasicInformation(GameDataEditor.GDEPlatformData data)
    {
        if (data == null)
        {
            return;
        }

        StringBuilder str_builder = ResourceManager.Instance.StringBuilder;
        if (str_builder == null)
        {
            return;
        }

        if (_txtViewerIncrement != null)
        {
            string viewer_increment_text = I2.Loc.ScriptLocalization.Get("Lobby/plf_info_viewer_increment");
            // An empty localized label returns from the whole method, not just this block. The
            // max-viewer and commission texts then keep their previous content.
            if (string.IsNullOrEmpty(viewer_increment_text))
            {
                return;
            }

            str_builder.Length = 0;
            // With viewer_increment 1.5 this gives the label, ": 1.50", a sprite tag and "/10s".
            // The F2 format always shows two decimals.
            str_builder.AppendFormat("{0}: {1:F2} <sprite=12>/10s", viewer_increment_text, data.viewer_increment);
            
            // Zero or negative status values add no suffix. With 0.25, the suffix adds "(+0.25"
            // and the sprite tag, followed by "/10s)", in a smaller green font.
            float increment_rate_value = CoreManager.Instance.GetUserStatus(Common.UserStatusType.Viewer_Base_Increment);
            if (increment_rate_value > 0.0f)
            {
                string increment_rate_text = " <size=-5><color=#00FF00>(+{0:F2} <sprite=12>/10s)</color></size>";
                str_builder.AppendFormat(increment_rate_text, increment_rate_value);
            }
            _txtViewerIncrement.SetText(str_builder.ToString());
        }

        if (_txtMaxViewers != null)
        {
            string max_viewer_text = I2.Loc.ScriptLocalization.Get("Lobby/plf_info_max_viewer");
            if (string.IsNullOrEmpty(max_viewer_text))
            {
                return;
            }

            str_builder.Length = 0;
            str_builder.AppendFormat("{0}: {1:N0}", max_viewer_text, data.max_viewer);

            float max_viewer_bonus_value = CoreManager.Instance.GetUserStatus(Common.UserStatusType.Viewer_Max_Count);
            if (max_viewer_bonus_value > 0.0f)
            {
                string max_viewer_bonus_text = " <size=-5><color=#00FF00>(+{0:N0})</color></size>";
                str_builder.AppendFormat(max_viewer_bonus_text, max_viewer_bonus_value);
            }
            _txtMaxViewers.SetText(str_builder.ToString());
        }

        if (_txtCommission != null)
        {
            string commission_text = I2.Loc.ScriptLocalization.Get("Common/commission");
            if (string.IsNullOrEmpty(commission_text))
            {
                return;
            }

            str_builder.Length = 0;
            // The commission is printed as stored, with a percent sign. A positive decrement
            // status, such as 2.5, adds "(-2.5%)" with one decimal, while the base value is left
            // unchanged.
            str_builder.AppendFormat("{0}: {1}%", commission_text, data.commission);

            float commission_decrement_value = CoreManager.Instance.GetUserStatus(Common.UserStatusType.Commission_Decrement);
            if (commission_decrement_value > 0.0f)
            {
                string commission_decrement_text = " <size=-5><color=#00FF00>(-{0:F1}%)</color></size>";
                str_builder.AppendFormat(commission_decrement_text, commission_decrement_value);
            }
            _txtCommission.SetText(str_builder.ToString());
        }
    }

    /// <summary>
    /// Resolves the progress slider, its count text and the gauge, records the gauge's full size,
    /// then caches up to six reward slots. Without the shared builder, the slot loop is skipped and
    /// the dictionary stays empty, so UpdateProgressRewards then changes no slot.
    /// </summary>
    private void InitializeProgressRewards()
    {
        _progressRewards = new Dictionary<int, ProgressRewardGUI>();

        Transform trSlider = transform.Find("Panel/Progress Rewards/Progress/Slider");
        if (trSlider != null)
        {
            _rttrProgressSlider = trSlider as RectTransform;
        }

        Transform trTxtCount = transform.Find("Panel/Progress Rewards/Progress/Slider/Count");
        if (trTxtCount != null)
        {
            _txtProgressCount = trTxtCount.GetComponent<TextMeshProUGUI>();
        }

        Transform trGauge = transform.Find("Panel/Progress Rewards/Progress/Gauge");
        if (trGauge != null)
        {
            _rttrProgressGauge = trGauge as RectTransform;
            if (_rttrProgressGauge != null)
            {
                // The size set in the scene is taken as the width of a full bar, so the gauge must
                // be at full width in the layout when Awake runs.
                _kDefaultProgressGaugeSize = _rttrProgressGauge.sizeDelta;
            }

        }

        StringBuilder str_builder = ResourceManager.Instance.StringBuilder;
        if (str_builder == null)
        {
            return;
        }

        // Slot numbers 1 to 6 become both the child name suffix and the dictionary key. A missing
        // slot object gets no entry.
        for (int i = 1; i <= 6; i++)
        {
            str_builder.Length = 0;
            str_builder.AppendFormat("Panel/Progress Rewards/Slot {0}", i);

            Transform trSlot = transform.Find(str_builder.ToString());
            if (trSlot == null)
            {
                continue;
            }

            ProgressRewardGUI gui = new ProgressRewardGUI();
            gui.Slot = trSlot.gameObject;

            Transform trBackLight = trSlot.Find("Body/Back Light");
            if (trBackLight != null)
            {
                gui.BackLight = trBackLight.gameObject;
            }

            Transform trIcon = trSlot.Find("Body/Icon");
            if (trIcon != null)
            {
                gui.ImgIcon = trIcon.GetComponent<Image>();
            }

            Transform trName = trSlot.Find("Body/Name");
            if (trName != null)
            {
                gui.TxtName = trName.GetComponent<TextMeshProUGUI>();
            }

            Transform trPlatformMark = trSlot.Find("Body/Platform Mark");
            if (trPlatformMark != null)
            {
                gui.PlatformMark = trPlatformMark.gameObject;
            }

            Transform trCheck = trSlot.Find("Body/Check");
            if (trCheck != null)
            {
                gui.Check = trCheck.gameObject;
            }

            Transform trViewerCount = trSlot.Find("Viewer Count");
            if (trViewerCount != null)
            {
                gui.TxtViewerCount = trViewerCount.GetComponent<TextMeshProUGUI>();
            } 

            _progressRewards.Add(i, gui);
        }
    }

    /// <summary>
    /// Shows the total viewers as text, then sizes the gauge and moves the slider marker in
    /// proportion to the sixth reward's threshold. That threshold is treated as the end of the bar.
    /// </summary>
    private void UpdateProgress(Common.PlatformInfo platform_info, GameDataEditor.GDEPlatformData platform_data)
    {
        if (_txtProgressCount != null)
        {
            _txtProgressCount.SetText(platform_info.TotalViewer.ToString("N0"));
        }

        // 마지막 보상치 대비 누적 시청자 비율에 따라서 slider와 progress gauge의 길이를 갱신
        int threshold = platform_data.reward_6_threshold;
        int viewer = platform_info.TotalViewer;
        // A zero or negative final threshold leaves the gauge and slider as they were, which also
        // keeps the division below from dividing by zero.
        if (threshold > 0)
        {
            // Clamp01 caps the bar at full width once the total passes the threshold. For example,
            // with a 400-wide gauge, a threshold of 10000 and 2500 viewers, the rate is 0.25 and
            // the width is 100.
            float rate = Mathf.Clamp01((float)viewer / threshold);
            float width = _kDefaultProgressGaugeSize.x * rate;

            if (_rttrProgressGauge != null)
            {
                Vector2 gauge_size = _rttrProgressGauge.sizeDelta;
                _rttrProgressGauge.sizeDelta = new Vector2(width, gauge_size.y);
            }

            if (_rttrProgressSlider != null)
            {
                Vector2 slider_pos = _rttrProgressSlider.anchoredPosition;
                // The marker sits 5 units left of the bar's end, but never below 0. A width of 100
                // puts it at x 95, and a width of 3 puts it at 0.
                float slider_pos_x = Mathf.Max(0.0f, width - 5.0f);
                _rttrProgressSlider.anchoredPosition = new Vector2(slider_pos_x, slider_pos.y);
            }
        }
    }

    // 보상치의 갯수가 수정이 될 때마다 함수로 수정해 줘야해서 유지보수가 매우 어려움.
    // 보상치의 갯수가 늘어나더라도 함수를 수정하지 않도록 데이터관리 방식으로 일을 해야한다고 생각함.
    private void UpdateProgressRewards(Common.PlatformInfo platform_info, GameDataEditor.GDEPlatformData platform_data)
    {
        // For each of the six slots, picks the matching reward_n columns and AchieveRewardn flag,
        // then updates visibility, icon, threshold text, name and colour, the platform mark, the
        // check mark and the back light.
        if (platform_data == null)
        {
            return;
        }

        StringBuilder str_builder = ResourceManager.Instance.StringBuilder;

        // Slots with no dictionary entry are skipped, so their objects keep whatever state they
        // had.
        for (int i = 1; i <= 6; i++)
        {
            ProgressRewardGUI gui;
            if (!_progressRewards.TryGetValue(i, out gui))
            {
                continue;
            }

            int category = 0;
            int viewer_threshold = 0;
            int product_id = 0;
            string product_key = string.Empty;
            bool is_achieve_reward = false;

            // Only values 1 to 6 reach this switch, so the default branch never runs, and the zero
            // defaults above are never used as real data.
            switch (i)
            {
                case 1:
                    category = platform_data.reward_1_category;
                    viewer_threshold = platform_data.reward_1_threshold;
                    product_id = platform_data.reward_1_int;
                    product_key = platform_data.reward_1_string;
                    is_achieve_reward = platform_info.AchieveReward1;
                    break;
                case 2:
                    category = platform_data.reward_2_category;
                    viewer_threshold = platform_data.reward_2_threshold;
                    product_id = platform_data.reward_2_int;
                    product_key = platform_data.reward_2_string;
                    is_achieve_reward = platform_info.AchieveReward2;
                    break;
                case 3:
                    category = platform_data.reward_3_category;
                    viewer_threshold = platform_data.reward_3_threshold;
                    product_id = platform_data.reward_3_int;
                    product_key = platform_data.reward_3_string;
                    is_achieve_reward = platform_info.AchieveReward3;
                    break;
                case 4:
                    category = platform_data.reward_4_category;
                    viewer_threshold = platform_data.reward_4_threshold;
                    product_id = platform_data.reward_4_int;
                    product_key = platform_data.reward_4_string;
                    is_achieve_reward = platform_info.AchieveReward4;
                    break;
                case 5:
                    category = platform_data.reward_5_category;
                    viewer_threshold = platform_data.reward_5_threshold;
                    product_id = platform_data.reward_5_int;
                    product_key = platform_data.reward_5_string;
                    is_achieve_reward = platform_info.AchieveReward5;
                    break;
                case 6:
                    category = platform_data.reward_6_category;
                    viewer_threshold = platform_data.reward_6_threshold;
                    product_id = platform_data.reward_6_int;
                    product_key = platform_data.reward_6_string;
                    is_achieve_reward = platform_info.AchieveReward6;
                    break;
                default:
                    break;
            }

            // A threshold of zero or less means this reward does not exist for the platform. The
            // slot is hidden, which lets a platform with fewer rewards hide its last slots.
            if (viewer_threshold <= 0)
            {
                // slot 체크
                if (gui.Slot != null)
                {
                    gui.Slot.SetActive(false);
                }
                continue;
            }

            // slot 체크 [보상치가 있다 == 슬롯이 활성화]
            if (gui.Slot != null)
            {
                gui.Slot.SetActive(true);
            }

            // icon 갱신
            if (gui.ImgIcon != null)
            {
                // The icon is chosen from the category and string key. The integer id is used only
                // for the name.
                gui.ImgIcon.sprite = GameLogicUtility.GetRewardItemIcon(category, product_key);
            }

            // viewer count 갱신
            if (gui.TxtViewerCount != null && str_builder != null)
            {
                str_builder.Length = 0;
                str_builder.AppendFormat("<sprite=12> {0:N0}", viewer_threshold);
                gui.TxtViewerCount.SetText(str_builder.ToString());
            }

            // name 갱신
            if (gui.TxtName != null && str_builder != null)
            {
                string name = GameLogicUtility.GetRewardItemName(category, product_id, product_key);
                gui.TxtName.SetText(name);

                // Vehicle and studio-equipment names are coloured by the item's rarity. If the
                // lookup fails, the name keeps the colour it had from an earlier refresh; only
                // other categories are reset to white.
                if (category == (int)Common.RewardCategory.Vehicle)   // 보상타입이 차량(내 게임 차량 중에서 선택하도록 되어 있음 [선택후에 업데이트 됨])
                {
                    GameDataEditor.GDEVehicleData ve_data;
                    if (CoreManager.Instance.GetVehicleData(product_key, out ve_data) && ve_data != null)
                    {
                        Common.Rarity rarity = GameLogicUtility.ConvertToRarity(ve_data.rarity);
                        Color rarity_color = GameLogicUtility.GetRarityColor(rarity);
                        gui.TxtName.color = rarity_color;
                    }
                }
                else if (category == (int)Common.RewardCategory.StudioEquipment)
                {
                    GameDataEditor.GDEStudioEquipmentData seq_data = CoreManager.Instance.GetSEQData(product_key);
                    if (seq_data != null)
                    {
                        Common.Rarity rarity = GameLogicUtility.ConvertToRarity(seq_data.rarity);
                        Color rarity_color = GameLogicUtility.GetRarityColor(rarity);
                        gui.TxtName.color = rarity_color;
                    }
                }
                else
                {
                    gui.TxtName.color = Color.white;
                }
            }

            // platform mark
            if (gui.PlatformMark != null)
            {
                // The platform mark is shown only for rewards whose category is Platform.
                gui.PlatformMark.SetActive(category == (int)Common.RewardCategory.Platform);
            }

            // check mark
            if (gui.Check != null)
            {
                gui.Check.SetActive(is_achieve_reward);
            }

            // back light [달성하였거나 category 가 gift box 이거나 reward card 이면 back light 비활성화]
            if (gui.BackLight != null)
            {
                // The glow is hidden once the reward is achieved, or for the RewardCard and
                // GiftBox categories whatever their state. It is shown only for other categories
                // that are not yet achieved.
                bool is_inactive = is_achieve_reward ||
                                   category == (int)Common.RewardCategory.RewardCard ||
                                   category == (int)Common.RewardCategory.GiftBox;
                gui.BackLight.SetActive(!is_inactive); // 달성하지 않은 경우에만 활성화
            }
        }
    }

    //----------------------------------------------------------------
    // 액션 카테고리 진행 정보
    //----------------------------------------------------------------
    private void InitializeActionProgressInfo()
    {
        // Each display gets a fresh array of three GameObject slots before the per-category lookup
        // fills it. The array length, 3, matches the loops that fill and read it.
        _conditionAttention = new Common.APConditionGUI(new GameObject[3]);
        _conditionDevastator = new Common.APConditionGUI(new GameObject[3]);
        _conditionCriminal = new Common.APConditionGUI(new GameObject[3]);

        InitializeActionProgressInfo(Common.ActionCategory.Attention);
        InitializeActionProgressInfo(Common.ActionCategory.Devastator);
        InitializeActionProgressInfo(Common.ActionCategory.Criminal);
    }

    /// <summary>
    /// Maps the category to its hierarchy path and stored display, then fills the three slots from
    /// children named "1", "2" and "3" under "Good". The filled display is assigned back to its
    /// field at the end. Unknown categories and missing paths return without changes.
    /// </summary>
    private void InitializeActionProgressInfo(Common.ActionCategory action_category)
    {
        string parent_path = string.Empty;
        Common.APConditionGUI cond_gui;
        switch (action_category)
        {
            case Common.ActionCategory.Attention:
                parent_path = "Panel/Action Feedback/Attention/Condition";
                cond_gui = _conditionAttention;
                break;
            case Common.ActionCategory.Devastator:
                parent_path = "Panel/Action Feedback/Devastator/Condition";
                cond_gui = _conditionDevastator;
                break;
            case Common.ActionCategory.Criminal:
                parent_path = "Panel/Action Feedback/Criminal/Condition";
                cond_gui = _conditionCriminal;
                break;  
            default:
                return;
        }

        if (string.IsNullOrEmpty(parent_path))
        {
            return;
        }

        Transform tr = transform.Find(parent_path);
        if (tr == null)
        {
            return;
        }

        // 기본 카테고리의 값
        Transform trGood = tr.Find("Good");
        if (trGood != null)
        {
            // Child n+1 goes into slot n, so "1" is index 0. A missing child leaves that slot
            // null, and the update loop skips null slots.
            for (int n = 0; n < 3; n++)
            {
                if (cond_gui.GaugeGood == null)
                {
                    break;
                }

                if (cond_gui.GaugeGood.Length < n)
                {
                    break;
                }

                Transform trIcon = trGood.Find((n + 1).ToString());
                if (trIcon != null)
                {
                    cond_gui.GaugeGood[n] = trIcon.gameObject;
                }
            }
        }

        // 변경된 값 수정
        switch (action_category)
        {
            case Common.ActionCategory.Attention:
                _conditionAttention = cond_gui;
                break;
            case Common.ActionCategory.Devastator:
                _conditionDevastator = cond_gui;
                break;
            case Common.ActionCategory.Criminal:
                _conditionCriminal = cond_gui;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Refreshes the three category displays for the same platform key.
    /// </summary>
    private void UpdateActionProgressInformation(string platform_key)
    {
        UpdateActionProgressInformation(platform_key, Common.ActionCategory.Attention);
        UpdateActionProgressInformation(platform_key, Common.ActionCategory.Devastator);
        UpdateActionProgressInformation(platform_key, Common.ActionCategory.Criminal);
    }

    /// <summary>
    /// Lights the first cond_value icons of the category's display and turns the rest off. An empty
    /// key or an unknown category returns without changes.
    /// </summary>
    private void UpdateActionProgressInformation(string platform_key, Common.ActionCategory action_category)
    {
        if (string.IsNullOrEmpty(platform_key))
        {
            return;
        }

        Common.APConditionGUI cond_gui = new Common.APConditionGUI();

        // The condition value is fetched before the category check, and it is read as a count of
        // icons to light.
        int cond_value = CoreManager.Instance.GetActionCategoryCondition(platform_key, action_category);
        switch (action_category)
        {
            case Common.ActionCategory.Attention:
                cond_gui = _conditionAttention;
                break;
            case Common.ActionCategory.Devastator:
                cond_gui = _conditionDevastator;
                break;
            case Common.ActionCategory.Criminal:
                cond_gui = _conditionCriminal;
                break;
            default:
                return;
        }

        for (int i = 0; i < 3; i++)
        {
            if (cond_gui.GaugeGood == null)
            {
                break;
            }

            if (cond_gui.GaugeGood.Length < i)
            {
                break;
            }

            if (cond_gui.GaugeGood[i] == null)
            {
                continue;
            }

            // With cond_value 2, icons 0 and 1 are on and icon 2 is off. A value of 0 or less
            // turns all three off, and 3 or more turns all three on.
            if (i < cond_value)
            {
                cond_gui.GaugeGood[i].SetActive(true);
            }
            else
            {
                cond_gui.GaugeGood[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Caches the user's own row, the top row, four neighbour rows, the no-data marker and the
    /// loading marker. The neighbour rows are keyed 1 to 4 by their "Slot {n}" names.
    /// </summary>
    private void InitializeRanking()
    {       
        _rankingGUIContainer = new Dictionary<int, RankingGUI>();

        Transform trMyRanking = transform.Find("Panel/Ranking/My Slot");
        if (trMyRanking != null)
        {
            _myRankingGUI = new RankingGUI();
            _myRankingGUI.Slot = trMyRanking.gameObject;

            Transform trName = trMyRanking.Find("Name");
            if (trName != null)
            {
                _myRankingGUI.TxtName = trName.GetComponent<TextMeshProUGUI>();
            }

            Transform trRank = trMyRanking.Find("Rank/Count");
            if (trRank != null)
            {
                _myRankingGUI.TxtRank = trRank.GetComponent<TextMeshProUGUI>();
            }

            Transform trScore = trMyRanking.Find("Score");
            if (trScore != null)
            {
                _myRankingGUI.TxtScore = trScore.GetComponent<TextMeshProUGUI>();
            }
        }

        Transform trTopRanking = transform.Find("Panel/Ranking/Top Slot");
        if (trTopRanking != null)
        {
            _topRankingGUI = new RankingGUI();
            _topRankingGUI.Slot = trTopRanking.gameObject;

            Transform trName = trTopRanking.Find("Name");
            if (trName != null)
            {
                _topRankingGUI.TxtName = trName.GetComponent<TextMeshProUGUI>();
            }

            Transform trRank = trTopRanking.Find("Rank/Count");
            if (trRank != null)
            {
                _topRankingGUI.TxtRank = trRank.GetComponent<TextMeshProUGUI>();
            }

            Transform trScore = trTopRanking.Find("Score");
            if (trScore != null)
            {
                _topRankingGUI.TxtScore = trScore.GetComponent<TextMeshProUGUI>();
            }
        }

        StringBuilder sb = ResourceManager.Instance.StringBuilder;
        if (sb == null)
        {
            return;
        }

        // Without the shared builder this loop is skipped, so no neighbour rows are cached, and
        // neither are the no-data or loading markers that follow.
        for (int i = 1; i <= 4; i++)
        {
            sb.Length = 0;
            sb.AppendFormat("Panel/Ranking/Slot {0}", i);

            Transform trSlot = transform.Find(sb.ToString());
            if (trSlot == null)
            {
                continue;
            }

            RankingGUI gui = new RankingGUI();
            gui.Slot = trSlot.gameObject;

            Transform trName = trSlot.Find("Name");
            if (trName != null)
            {
                gui.TxtName = trName.GetComponent<TextMeshProUGUI>();
            }

            Transform trRank = trSlot.Find("Rank/Count");
            if (trRank != null)
            {
                gui.TxtRank = trRank.GetComponent<TextMeshProUGUI>();
            }

            Transform trScore = trSlot.Find("Score");
            if (trScore != null)
            {
                gui.TxtScore = trScore.GetComponent<TextMeshProUGUI>();
            }

            _rankingGUIContainer.Add(i, gui);
        }      

        // Exactly one state is meant to be visible at a time: the loading marker while a request
        // is pending, the no-data marker when the reply has a negative ranking, or the rows.
        Transform trNoData = transform.Find("Panel/Ranking/No Ranking Data");
        if (trNoData != null)
        {
            _noRankingData = trNoData.gameObject;
        }

        Transform trLoading = transform.Find("Panel/Ranking/Loading");
        if (trLoading != null)
        {
            _rankingLoading = trLoading.gameObject;
        }
    }

    /// <summary>
    /// One leaderboard row as sent by the ranking server. Ranking is zero-based, so 0 is first
    /// place.
    /// </summary>
    private class RankingEntry
    {
        public string UserID { get; set; }
        public int Ranking { get; set; }
        public int Score { get; set; }
    }

    /// <summary>
    /// Shape of the ranking reply: the user's own zero-based Ranking (negative when there is no
    /// entry), the top entry, and the nearby members. Json.NET fills it by property name; Top and
    /// Members start non-null in case the reply omits them.
    /// </summary>
    private class MyRankingPacket
    {
        public int Ranking { get; set; }
        public RankingEntry Top = new RankingEntry();
        public List<RankingEntry> Members = new List<RankingEntry>();
    }

    /// <summary>
    /// Searches Members in order for the first entry with the given zero-based rank. On a miss, or
    /// when nothing has been received yet, it returns false with score -1 and an empty user id.
    /// </summary>
    private bool GetRankingScore(int ranking, out int score, out string user_id)
    {
        score = -1;
        user_id = string.Empty;

        if (_rankings == null)
        {
            return false;
        }

        if (_rankings.Members == null)
        {
            return false;
        }
        
        for (int i = 0; i < _rankings.Members.Count; i++)
        {
            RankingEntry member = _rankings.Members[i];
            if (member.Ranking == ranking)
            {
                score = member.Score;
                user_id = member.UserID;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the cached neighbour row for slot_index 1 to 4. It returns false when the container
    /// is missing or the slot was not resolved in the scene.
    /// </summary>
    private bool GetRankingGUI(int slot_index, out RankingGUI gui)
    {
        gui = new RankingGUI();

        if (_rankingGUIContainer == null)
        {
            return false;
        }
        
        if (!_rankingGUIContainer.TryGetValue(slot_index, out gui))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Hides the user's row, every neighbour row and the top row. It runs before each request, so
    /// stale entries disappear while the loading marker is shown.
    /// </summary>
    private void HideAllRankingSlots()
    {
        // 나의 것
        if (_myRankingGUI.Slot != null)
        {
            _myRankingGUI.Slot.SetActive(false);
        }

        // 상위 4개
        if (_rankingGUIContainer != null)
        {
            foreach (KeyValuePair<int, RankingGUI> rankingGUIEntry in _rankingGUIContainer)
            {
                if (rankingGUIEntry.Value.Slot != null)
                {
                    rankingGUIEntry.Value.Slot.SetActive(false);
                }
            }
        }

        // top 10 
        if (_topRankingGUI.Slot != null)
        {
            _topRankingGUI.Slot.SetActive(false);
        }
    }

    /// <summary>
    /// Starts a ranking refresh for the current platform's leaderboard. It shows the loading
    /// marker, hides old rows and posts the leaderboard name and user id. The reply goes to
    /// OnReceivedMyRanking, and the panel stays in its loading state until then.
    /// </summary>
    private void SendRequestMyRanking()
    {
        if (_wwwContainer == null)
        {
            return;
        }

        GameDataEditor.GDEPlatformData platform_data = CoreManager.Instance.GetCurrentPlatformData();
        if (platform_data == null)
        {
            return;
        }

        if (_rankingLoading != null)
        {
            _rankingLoading.SetActive(true);
        }

        HideAllRankingSlots();

        // The container is reused for every request. Clearing it first is required because
        // Dictionary.Add throws when a key is already present, which a second call would otherwise
        // hit.
        _wwwContainer.Clear();
        _wwwContainer.Add("leaderboard", platform_data.lb_name);
        _wwwContainer.Add("userid", CoreManager.Instance.UUID);

        string url = "http://ranking.example:3000/ranking/list/my";
        CoreManager.Instance.Post(url, _wwwContainer, OnReceivedMyRanking);
    }

    /// <summary>
    /// Replaces the stored packet with the parsed reply and redraws the ranking rows. Text that
    /// Json.NET cannot parse makes it throw, so UpdateRankingSlots is not reached and the loading
    /// marker stays on.
    /// </summary>
    private void OnReceivedMyRanking(string text)
    {
        // TypeNameHandling.None makes Json.NET ignore any "$type" metadata in the reply, so the
        // result is always built as a MyRankingPacket.
        var deserializeSetting = new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.None };
        _rankings = JsonConvert.DeserializeObject<MyRankingPacket>(text, deserializeSetting);
        UpdateRankingSlots();
    }

    /// <summary>
    /// A null packet (for example from a reply of "null") returns before the loading marker is
    /// cleared. Otherwise the method fills the user's row, the top row and up to four neighbour
    /// rows, showing each row only when its data is found.
    /// </summary>
    private void UpdateRankingSlots()
    {
        if (_rankings == null)
        {
            return;
        }

        if (_rankingLoading != null)
        {
            _rankingLoading.SetActive(false);
        }

        // A negative ranking means the user has no entry on this leaderboard. Only the no-data
        // marker is shown, and the rows stay hidden from the earlier HideAllRankingSlots call.
        if (_rankings.Ranking < 0)
        {
            if (_noRankingData != null)
            {
                _noRankingData.SetActive(true);
            }
            return;
        }

        StringBuilder sb = ResourceManager.Instance.StringBuilder;

        int rank = _rankings.Ranking;
        int score = -1;
        string user_id = string.Empty;

        // 나의 랭킹
        {
            if (_noRankingData != null)
            {
                _noRankingData.SetActive(false);
            }

            // The user's own row appears only when a member with the user's rank is present in
            // Members, and the name shown is that member's UserID.
            if (GetRankingScore(_rankings.Ranking, out score, out user_id))
            {
                if (_myRankingGUI.Slot != null)
                {
                    _myRankingGUI.Slot.SetActive(true);
                }

                if (_myRankingGUI.TxtRank != null && sb != null)
                {
                    sb.Length = 0;
                    // Ranks are zero-based on the wire, so a Ranking of 7 is shown as "#8".
                    sb.AppendFormat("#{0:N0}", rank + 1); // 젤 하위가 0~ 5위이면  4, 3, 2, 1, 0 번째
                    _myRankingGUI.TxtRank.SetText(sb.ToString());
                }

                if (_myRankingGUI.TxtName != null)
                {
                    _myRankingGUI.TxtName.SetText(user_id);
                }

                if (_myRankingGUI.TxtScore != null && sb != null)
                {
                    sb.Length = 0;
                    sb.AppendFormat("<sprite=12> {0:N0}", score);
                    _myRankingGUI.TxtScore.SetText(sb.ToString());
                }
            }
        }

        // 상위 10위
        {
            // The top row is shown whenever the user has a ranking. Its rank is converted the same
            // way, so a Top.Ranking of 0 is displayed as "#1".
            rank = _rankings.Top.Ranking + 1; // 0~9위이면 10 ~ 1 위로 변경
            score = _rankings.Top.Score;
            user_id = _rankings.Top.UserID;

            if (_topRankingGUI.Slot != null)
            {
                _topRankingGUI.Slot.SetActive(true);
            }

            if (_topRankingGUI.TxtRank != null && sb != null)
            {
                sb.Length = 0;
                sb.AppendFormat("#{0:N0}", rank);
                _topRankingGUI.TxtRank.SetText(sb.ToString());
            }

            if (_topRankingGUI.TxtName != null)
            {
                _topRankingGUI.TxtName.SetText(user_id);
            }

            if (_topRankingGUI.TxtScore != null && sb != null)
            {
                sb.Length = 0;
                sb.AppendFormat("<sprite=12> {0:N0}", score);
                _topRankingGUI.TxtScore.SetText(sb.ToString());
            }
        }


        if (_rankingGUIContainer == null)
        {
            return;
        }

        // 현재 기준으로 4개의 리스트
        rank = _rankings.Ranking;
        // Fills neighbour rows around the user's rank: slot 1 is one place behind the user, and
        // slots 2, 3 and 4 walk ahead one place each through the pre-decrement below.
        for (int slot_index = 1; slot_index <= _rankingGUIContainer.Count; slot_index++)
        {
            RankingGUI gui;
            if (!GetRankingGUI(slot_index, out gui))
            {
                continue;
            }
            
            // For a user rank of 7: slot 1 looks up 8 ("#9"), slot 2 looks up 6 ("#7"), slot 3
            // looks up 5 ("#6"), and slot 4 looks up 4 ("#5").
            int ranking = (slot_index == 1) ? rank + 1 : --rank;

            // Ranks with no matching member, such as -1 when the user is first, leave their row
            // hidden.
            if (!GetRankingScore(ranking, out score, out user_id))
            {
                continue;
            }

            if (gui.Slot != null)
            {
                gui.Slot.SetActive(true);
            }

            if (gui.TxtRank != null && sb != null)
            {
                sb.Length = 0;
                sb.AppendFormat("#{0:N0}", ranking + 1); // 젤 하위가 0~ 5위이면  4, 3, 2, 1, 0 번째
                gui.TxtRank.SetText(sb.ToString());
            }

            if (gui.TxtName != null)
            {
                gui.TxtName.SetText(user_id);
            }

            if (gui.TxtScore != null && sb != null)
            {
                sb.Length = 0;
                sb.AppendFormat("<sprite=12> {0:N0}", score);
                gui.TxtScore.SetText(sb.ToString());
            }
        }
    }

    //----------------------------------------------------------------
    // 배경 정보
    //----------------------------------------------------------------
    private void InitializeRegionAndBuilding()
    {
        // Stores the direct children of the Regions and Building parents in hierarchy order. When
        // a parent is missing, its list stays null and the matching show method returns at once.
        Transform trRegions = transform.Find("Panel/Background/Regions");
        if (trRegions != null)
        {
            _regions = new List<GameObject>(trRegions.childCount);

            for (int i = 0; i < trRegions.childCount; i++)
            {
                Transform trChild = trRegions.GetChild(i);
                if (trChild == null)
                {
                    continue;
                }
                _regions.Add(trChild.gameObject);
            }
        }

        Transform trBuilding = transform.Find("Panel/Building");
        if (trBuilding != null)
        {
            _buildings = new List<GameObject>(trBuilding.childCount);

            for (int i = 0; i < trBuilding.childCount; i++)
            {
                Transform trChild = trBuilding.GetChild(i);
                if (trChild == null)
                {
                    continue;
                }
                _buildings.Add(trChild.gameObject);
            }
        }
    }

    /// <summary>
    /// Looks up the region for the platform and activates only the region child whose name equals
    /// that key. If no child matches, every region is hidden; an empty platform or region key
    /// leaves them unchanged.
    /// </summary>
    private void ShowRegionBackground(string platform_key)  // GDE 의 이름이 platform_key
    {
        if (_regions == null)
        {
            return;
        }
       
        if (string.IsNullOrEmpty(platform_key))
        {
            return;
        }

        string region_key = CoreManager.Instance.GetRegionKey(platform_key);

        if (string.IsNullOrEmpty(region_key))
        {
            return;
        }

        // region_key 이름에 해당하는 것만 보이게 함.
        for (int i = 0; i < _regions.Count; i++)
        {
            GameObject region = _regions[i];
            if (region == null)
            {
                continue;
            }
            // The match is by exact, case-sensitive string equality on the GameObject's name.
            region.SetActive(region.name.Equals(region_key));
        }
    }

    /// <summary>
    /// Activates only the building child whose name equals the platform key and hides the rest. An
    /// empty key leaves every building as it was.
    /// </summary>
    private void ShowPlatformBuilding(string platform_key)     // GDE 의 이름이 platform_key
    {
        if (_buildings == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(platform_key))
        {
            return;
        }

        for (int i = 0; i < _buildings.Count; i++)
        {
            GameObject building = _buildings[i];
            if (building == null)
            {
                continue;
            }
            building.SetActive(building.name.Equals(platform_key));
        }
    }

    //----------------------------------------------------------------
    // 플랫폼 선택창 정보
    //----------------------------------------------------------------
    private void InitializePlatformSelectionWindow()
    {
        // The selection window and its controller come from the same child. If the controller
        // component is absent, ShowPlatformSelectionWindow still toggles the window but shows no
        // content.
        Transform trPlatformSelection = transform.Find("Platform Selection");
        if (trPlatformSelection != null)
        {
            _platformSelectionWindow = trPlatformSelection.gameObject;
            _ctrlPlatformSelection = trPlatformSelection.GetComponent<LobbyPlatformSelection>();
        }
    }

    /// <summary>
    /// While a redeem is in progress, the start button is disabled and its label and fee are
    /// swapped for the redeem circle. The fee text is then rebuilt from the current region's entry
    /// fee.
    /// </summary>
    private void UpdateGameStartButton()
    {
        bool redeem_progress = CoreManager.Instance.IsRedeemProgress;

        if (_redeemCircle != null)
        {
            _redeemCircle.SetActive(redeem_progress);
        }

        if (_gameStartText != null)
        {
            _gameStartText.SetActive(!redeem_progress);
        }

        if (_entranceFee != null)
        {
            _entranceFee.SetActive(!redeem_progress);
        }

        if (_btnGameStart != null)
        {
            _btnGameStart.interactable = !redeem_progress;
        }

        // 입장료
        StringBuilder sb = ResourceManager.Instance.StringBuilder;
        // The fee comes from the current region key kept by CoreManager, not from the platform
        // being displayed.
        string region_key = CoreManager.Instance.CurrentRegionKey;
        GameDataEditor.GDERegionData region_data = CoreManager.Instance.GetRegionData(region_key);
        if (sb != null && region_data != null && _txtEntranceFee != null)
        {
            sb.Length = 0;
            // A fee of 1500 is written as the sprite tag followed by "-1,500", using the current
            // culture's digit grouping.
            sb.AppendFormat("<sprite=1> -{0:N0}", region_data.entrance_fee);
            _txtEntranceFee.SetText(sb.ToString());
        }
    }

    /// <summary>
    /// The "new" badge follows CoreManager's check for any brand-new platform, not just the one
    /// being shown.
    /// </summary>
    private void UpdatePlatformSelectionButton()
    {
        if (_brandNewPlatformIcon != null)
        {            
            _brandNewPlatformIcon.SetActive(CoreManager.Instance.IsExistBrandNewPlatform());
        }
    }

    /// <summary>
    /// Reuses the event instance held by EventManager, sets Open, and queues it. If no instance is
    /// returned, nothing is sent.
    /// </summary>
    private void SendOpenEvent(bool open)
    {
        EvntLobbyPlatformInfoOpen lobby_platform_info_open = EventManager.Instance.GetEvent<EvntLobbyPlatformInfoOpen>();
        if (lobby_platform_info_open == null)
        {
            return;
        }

        lobby_platform_info_open.Open = open;

        EventManager.Instance.QueueEvent(lobby_platform_info_open);
    }

    /// <summary>
    /// Same pattern as SendOpenEvent, for the selection window's open and close notification.
    /// </summary>
    private void SendSelectionWindowEvent(bool open)
    {
        EvntLobbyPlatformSelectionWindow lobby_platform_selection_open = EventManager.Instance.GetEvent<EvntLobbyPlatformSelectionWindow>();
        if (lobby_platform_selection_open == null)
        {
            return;
        }

        lobby_platform_selection_open.Open = open;

        EventManager.Instance.QueueEvent(lobby_platform_selection_open);
    }

    /// <summary>
    /// Called when the post-game redeem step changes. It only refreshes the start button's redeem
    /// state and fee.
    /// </summary>
    private void OnEvent(EvntGameEndRedeemProcess e)
    {
        UpdateGameStartButton();
    }

    /// <summary>
    /// Runs when a platform is activated. The ranking request uses CoreManager's current platform
    /// data, while the panel sections are rebuilt from the key carried by the event.
    /// </summary>
    private void OnEvent(EvntLobbyPlatformActivate e)
    {
        // 랭킹을 초기화한다.
        SendRequestMyRanking();

        UpdatePlatformInformation(e.PlatformKey);
    }
}
