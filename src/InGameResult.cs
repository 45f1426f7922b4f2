/*
 * Runs the end-of-round result screen in three phases driven by an Animator: a result panel that
 * counts up viewers, stars and likes and then shows their breakdown, a reward panel that pours
 * this round's viewers into the platform's milestone gauge, and a ranking panel that slides in
 * once the leaderboard replies. StartProcess captures the platform state before this round, grants
 * stars and likes, posts the score, resets the panels and plays the Activate clip. Animation
 * events then reach OnAnimationEvent, which starts the coroutine for each phase. Reward pop-ups go
 * into a queue that Update drains one at a time through a sliding banner. A rewarded ad can pay
 * back the star commission.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DarkTonic.MasterAudio;
using I2.Loc;
using TMPro;
using Newtonsoft.Json;
using UnityEngine.Advertisements;

/// <summary>
/// Holds its UI references in fields filled once in Awake by hierarchy path. A child that is not
/// found leaves its field null, and every use checks for that, so a missing piece of the hierarchy
/// hides only that piece and does not stop the screen.
/// </summary>
public class InGameResult : MonoBehaviour {
    /// <summary>
    /// Index 0 is the sprite for a lit crime star and index 1 for an unlit one. UpdateCrimeMeter
    /// does nothing when fewer than two sprites are assigned.
    /// </summary>
    public Sprite[] CrimeStarSprite;

    /// <summary>
    /// Threshold text color for reward slots that are not the next one to reach. The next slot uses
    /// _kNextRewardCountColor instead.
    /// </summary>
    private readonly Color _kDefaultRewardCountColor = new Color (0.145f, 0.149f, 0.153f, 1f);
    private readonly Color _kNextRewardCountColor = Color.white;
    /// <summary>
    /// The ranking panel waits 450 units to the right of where it is shown and slides along x only.
    /// Its y stays at -10 at both ends.
    /// </summary>
    private readonly Vector2 _kRankingEnterStartPosition = new Vector2 (450f, -10f);
    private readonly Vector2 _kRankingEnterDestPosition = new Vector2 (0f, -10f);
    /// <summary>
    /// The notification banner rises along y from -50 to 40 when shown and drops back to -50 when
    /// hidden.
    /// </summary>
    private readonly Vector2 _kNotiEnterStartPosition = new Vector2 (0f, -50f);
    private readonly Vector2 _kNotiEnterDestPosition = new Vector2 (0f, 40f);

    private Animator _animator;
    private TextMeshProUGUI _txtGameTime;
    /// <summary>
    /// Keyed by star number 1 to 6, matching the child names under Monitor/Crime Meter. A star
    /// whose child is missing has no entry.
    /// </summary>
    private Dictionary<int, CrimeMeterGUI> _crimeMeterGUI;

    // "Result" GUI.
    private GameObject _resultPanel;
    private GameObject _newRecordMark;
    private GameObject _resultStarDetail;
    private GameObject _resultLikeDetail;
    private GameObject _resultNextButton;
    private GameObject _resultAdButton;
    private RectTransform _rttrResultPanel;
    private CanvasGroup _cgResultStarDetail;
    private CanvasGroup _cgResultLikeDetail;
    private TextMeshProUGUI _txtResultViewerCount;
    private TextMeshProUGUI _txtResultStarCount;
    private TextMeshProUGUI _txtResultLikeCount;
    private TextMeshProUGUI _txtResultAttentionLevel;
    private TextMeshProUGUI _txtResultDevastatorLevel;
    private TextMeshProUGUI _txtResultCriminalLevel;
    private TextMeshProUGUI _txtResultAPCount;
    private TextMeshProUGUI _txtResultMapItemCount;
    private TextMeshProUGUI _txtResultViewerGiftCount;
    private TextMeshProUGUI _txtResultRecordCount;
    private TextMeshProUGUI _txtResultSkillCount;
    private TextMeshProUGUI _txtResultCommissionTitle;
    private TextMeshProUGUI _txtResultCommissionCount;
    private TextMeshProUGUI _txtResultLikeBasicCount;
    private TextMeshProUGUI _txtResultLikeBonusTitle;
    private TextMeshProUGUI _txtResultLikeBonusCount;
    /// <summary>
    /// Stars earned this round plus any new-record bonus, before commission. ProcessInitialIncome
    /// sets it, and the star count-up, the ad button gate and the ad callback read it.
    /// </summary>
    private int _originalStarCount;
    /// <summary>
    /// Stars withheld as commission from _originalStarCount. The finished-ad callback pays back
    /// exactly this amount.
    /// </summary>
    private int _starCommission;

    // "Reward" GUI.
    private GameObject _rewardPanel;
    private GameObject _rewardFinalAchievedBack;
    private GameObject _rewardFinalCheck;
    private GameObject _rewardReturnButton;
    private RectTransform _rttrRewardPanel;
    private RectTransform _rttrRewardGauge;
    private RectTransform _rttrRewardSlider;
    private Image _imgRewardFinalIcon;
    private Animator _animatorFinalSlot;
    private TextMeshProUGUI _txtRewardViewerCount;
    private TextMeshProUGUI _txtRewardSliderCount;
    private TextMeshProUGUI _txtRewardFinalCount;
    private Dictionary<int, RewardGUI> _rewardGUI;
    /// <summary>
    /// Platform state read at the start of StartProcess, before ProcessPlatformProgress applies
    /// this round. The new-record checks, the reward slots and the gauge's starting total all
    /// compare against it. The reward gauge sets its achievement flags as slots are passed, and
    /// GetNextRewardSlotIndex and UpdateRewardSlot then read those flags.
    /// </summary>
    private Common.PlatformInfo _prevPlatformInfo;
    /// <summary>
    /// Full width of the progress gauge, read once from the layout. The gauge and the slider are
    /// drawn at this width times the progress ratio.
    /// </summary>
    private Vector2 _kDefaultRewardGaugeSize;

    // "Ranking" GUI.
    private RectTransform _rttrRankingPanel;
    private TextMeshProUGUI _txtRankingCount;
    private TextMeshProUGUI _txtRankingScore;
    /// <summary>
    /// Form fields for the score post. SendMyScore clears and refills it on each call.
    /// </summary>
    private Dictionary<string, string> _wwwContainer;
    /// <summary>
    /// The score post callback fills this. RankingProcess polls _receiveRanking and then reads it,
    /// and shows nothing if it is null.
    /// </summary>
    private Common.ObjectModel.RankingResultInfo _rankingResult;
    private bool _receiveRanking;

    // Notification GUI.
    private RectTransform _rttrNotification;
    private Image _imgNotificationIcon;
    private TextMeshProUGUI _txtNotificationDescription;
    /// <summary>
    /// True from the moment SlideNotificationProcess starts until it finishes sliding out. While it
    /// is true, UpdateNotification leaves the queue alone, so only one banner shows at a time.
    /// </summary>
    private bool _onNotification;
    /// <summary>
    /// First in, first out: ProcessRewardNotification appends items, and UpdateNotification takes
    /// them from index 0.
    /// </summary>
    private List<NotificationInfo> _notificationQueue;

    /// <summary>
    /// Each Initialize call fills only its own section's fields, so their order among themselves
    /// does not matter. All of them must run before StartProcess reads those fields.
    /// </summary>
    private void Awake () {
        // Animation.
        _animator = GetComponent<Animator> ();

        // "Monitor"
        var monitorOffline = transform.Find ("Monitor/Offline");
        if (monitorOffline != null) {
            _txtGameTime = monitorOffline.GetComponent<TextMeshProUGUI> ();
        }

        // Initialize "Crime Meter".
        InitializeCrimeMeter ();

        // Initialize "Result".
        InitializeResultPanel ();

        // Initialize "Reward".
        InitializeRewardPanel ();

        // Initialize "Ranking".
        InitializeRankingPanel();

        // Initialize "Notification".
        InitializeNotification();
    }

    /// <summary>
    /// Runs every frame only to start the next queued notification once the banner is free.
    /// </summary>
    private void Update() {
        UpdateNotification();
    }

    /// <summary>
    /// The order of steps matters. The platform info is read before progress is applied, so the
    /// comparisons use the state before this round. Income is granted next. The score post clears
    /// the ranking flags before RankingProcess polls them. The panels are reset before the Activate
    /// clip plays, and that clip's animation events drive every later phase through
    /// OnAnimationEvent.
    /// </summary>
    public void StartProcess () {
        // Get previous platform info.
        if (!CoreManager.Instance.GetCurrentPlatformInfo(out _prevPlatformInfo)) {
            return;
        }
            
        // Update platform progress.
        CoreManager.Instance.ProcessPlatformProgress(GameManager.Instance.CurrentViewerCount);

        // Prepare a normal income.
        ProcessInitialIncome();

        // Send my score to leaderboard server.
        SendMyScore();

        // Initialize offline time.
        UpdateGameTime();

        // Initialize "Crime Meter" status.
        UpdateCrimeMeter();

        // Initialize "Result" "Reward" and "Ranking" panel.
        if (_rttrResultPanel != null) _rttrResultPanel.anchoredPosition = Vector2.zero;
        if (_rttrRewardPanel != null) _rttrRewardPanel.anchoredPosition = Vector2.zero;
        if (_rttrNotification != null) _rttrNotification.anchoredPosition = _kNotiEnterStartPosition;
        if (_rttrRankingPanel != null) _rttrRankingPanel.anchoredPosition = _kRankingEnterStartPosition;
        if (_resultPanel != null) _resultPanel.SetActive (true);
        if (_rewardPanel != null) _rewardPanel.SetActive (false);

        // Start animation.
        if (_animator != null) {
            // Restarts the Activate clip from its first frame. Its End_Enter_Result event later
            // starts ResultPanelProcess.
            _animator.Play("Activate", 0, 0f);
        }

        // Process to "Result".
        InitiateResultPanel();

        // Clears the banner flag so that queued notifications can show again in this run.
        _onNotification = false;
    }

    #region Process Initial Income
    /// <summary>
    /// Computes and grants the round's income once. Example: 120 stars with no record at 15 percent
    /// commission gives FloorToInt(18.0) = 18 withheld, so 102 stars are granted. Likes get a bonus
    /// that is a percent of the viewer count. The display coroutines repeat these formulas so that
    /// the numbers on screen match what was granted.
    /// </summary>
    private void ProcessInitialIncome() {
        // Calculate initial income.
        int viewerCount = GameManager.Instance.CurrentViewerCount;
        float commissionPercent = CoreManager.Instance.CalculatePlatformCommission();
        int starCount = GameManager.Instance.CurrentStarCount;
        int bonus = 0;
        // The viewer count must be strictly above the old record to earn the bonus; an equal count
        // earns nothing.
        if (viewerCount > _prevPlatformInfo.ViewerRecord) {
            bonus = Common.Globals.NewRecordReward;
        }
        _originalStarCount = starCount + bonus;
        _starCommission = Mathf.FloorToInt (_originalStarCount * commissionPercent * 0.01f);
        // Max keeps the grant from going below zero if the commission percent is ever above 100.
        int finalStarCount = Mathf.Max (0, _originalStarCount - _starCommission);

        int likeCount = GameManager.Instance.CurrentLikeCount;
        float viewerBonus = CoreManager.Instance.GetUserStatus(Common.UserStatusType.Like_Result_Bonus);
        // Rounded up: 1234 viewers at a 2.5 percent rate gives CeilToInt(30.85) = 31. Any positive
        // viewer count with a positive rate therefore earns at least one like.
        int likeBonus = Mathf.CeilToInt (viewerCount * (viewerBonus * 0.01f));
        int finalLikeCount = likeCount + likeBonus;

        CoreManager.Instance.UpdateStar (finalStarCount, true);
        CoreManager.Instance.UpdateLike (finalLikeCount, true);
    }
    #endregion // Process Initial Income

    #region Handling Button Click
    /// <summary>
    /// Wired to the result panel's next button, which ResultPanelProcess shows only after the
    /// detail rows have faded in. The Reward trigger plays the transition whose End_Enter_Reward
    /// event starts the gauge.
    /// </summary>
    public void OnClickResultNextButton() {
        // Switch to "Reward" panel.
        if (_rewardPanel != null) _rewardPanel.SetActive(true);

        // Play call animation.
        if (_animator != null) _animator.SetTrigger("Reward");

        // Process to "Reward".
        InitiateRewards();
    }

    /// <summary>
    /// StopAllCoroutines also ends any banner or ranking slide still running. The flag and the
    /// queue are reset here to match, so nothing is left waiting to show.
    /// </summary>
    public void OnClickReturnToLobbyButton() {
        // Callback from "Reward" panel.
        StopAllCoroutines();

        _onNotification = false;
        if (_notificationQueue != null) _notificationQueue.Clear();

        // Return to the lobby scene.
        CoreManager.Instance.ReturnToLobby();
    }

    // This is called by animation system.
    public void OnAnimationEvent(string event_name) {
        if (event_name.Equals ("End_Enter_Result")) {
            // Result panel is now activated. start to show result data.
            StopAllCoroutines ();
            StartCoroutine (ResultPanelProcess ());

        } else if (event_name.Equals ("End_Enter_Reward")) {
            // Reward panel is now activated. start to calculate final income.
            StartCoroutine (RewardPanelProcess ());
        }
    }

    /// <summary>
    /// Hiding the button when it is clicked keeps the ad from being requested twice for the same
    /// result.
    /// </summary>
    private void OnClickAdButton() {
        // Hide ad button.
        if (_resultAdButton != null) _resultAdButton.SetActive(false);
    }
    #endregion // Handling Button Click

    #region Monitor
    /// <summary>
    /// Only the minutes and seconds fields of the TimeSpan are shown, each padded to two digits.
    /// For example, 3725 seconds shows as OFFLINE (02:05), because the hour is not displayed.
    /// </summary>
    private void UpdateGameTime() {
        if (_txtGameTime == null) return;

        var sb = ResourceManager.Instance.StringBuilder;
        if (sb == null) return;

        float time = GameManager.Instance.GameTime;
        System.TimeSpan t = System.TimeSpan.FromSeconds(time);

        // The StringBuilder is shared through ResourceManager and reused by many methods, so each
        // use truncates it first.
        sb.Length = 0;
        sb.AppendFormat("OFFLINE ({0:D2}:{1:D2})", t.Minutes, t.Seconds);

        _txtGameTime.SetText(sb.ToString());
    }
    #endregion // Monitor

    #region Crime Meter
    /// <summary>
    /// The per-star UI of the crime meter. Either field may be null when its child object is
    /// missing.
    /// </summary>
    private struct CrimeMeterGUI {
        public GameObject Highlight;
        public Image ImgStar;
    }

    private void InitializeCrimeMeter() {
        _crimeMeterGUI = new Dictionary<int, CrimeMeterGUI> (6);

        var crimeMeter = transform.Find ("Monitor/Crime Meter");
        if (crimeMeter == null) return;

        // The children are named 1 through 6. A missing child is skipped, and UpdateCrimeMeter
        // later treats that star as absent.
        for (int i = 1; i <= 6; i++) {
            var starTransform = crimeMeter.Find(i.ToString());
            if (starTransform == null) continue;

            CrimeMeterGUI info = new CrimeMeterGUI();
            info.ImgStar = starTransform.GetComponent<Image>();

            var highlight = starTransform.Find("Highlight");
            if (highlight != null) info.Highlight = highlight.gameObject;

            _crimeMeterGUI.Add(i, info);
        }
    }

    private void UpdateCrimeMeter() {
        if (_crimeMeterGUI == null) return;
        if (CrimeStarSprite == null) return;
        if (CrimeStarSprite.Length < 2) return;

        int crimeLevel = GameManager.Instance.CrimeLevel;
        for (int i = 1; i <= 6; i++) {
            CrimeMeterGUI info;
            if (!_crimeMeterGUI.TryGetValue(i, out info)) continue;

            if (info.ImgStar != null) {
                // Stars up to the crime level use the lit sprite, and the rest use the unlit one.
                // SetNativeSize is called because the two sprites can differ in size.
                info.ImgStar.sprite = (i <= crimeLevel) ? CrimeStarSprite[0] : CrimeStarSprite[1];
                info.ImgStar.SetNativeSize();
            }

            // Highlights appear only above level 3. At level 5, stars 1 to 5 are lit and
            // highlighted. At level 3, stars 1 to 3 are lit with no highlights.
            if (crimeLevel > 3 && info.Highlight != null) {
                info.Highlight.SetActive(i <= crimeLevel);
            } else if (info.Highlight != null) {
                info.Highlight.SetActive(false);
            }
        }
    }
    #endregion // Crime Meter

    #region "Result"
    /// <summary>
    /// Caches every text and container on the result panel and wires the ad button.
    /// </summary>
    private void InitializeResultPanel () {
        // Panel.
        var panel = transform.Find ("Panel/Result");
        if (panel != null) {
            _resultPanel = panel.gameObject;
            // The as cast leaves the RectTransform null if the panel is a plain Transform. The
            // GameObject is still kept.
            _rttrResultPanel = panel as RectTransform;
        }

        // [Viewer] category
        var viewer = transform.Find("Panel/Result/Body/Viewer/Count");
        if (viewer != null) {
            _txtResultViewerCount = viewer.GetComponent<TextMeshProUGUI>();
        }
        var newRecord = transform.Find("Panel/Result/Body/Viewer/New Record");
        if (newRecord != null) {
            _newRecordMark = newRecord.gameObject;
        }

        // [Money] category
        var starCount = transform.Find("Panel/Result/Body/Money/Star/Count");
        if (starCount != null) {
            _txtResultStarCount = starCount.GetComponent<TextMeshProUGUI>();
        }
        var likeCount = transform.Find("Panel/Result/Body/Money/Like/Count");
        if (likeCount != null) {
            _txtResultLikeCount = likeCount.GetComponent<TextMeshProUGUI>();
        }

        // [Star] category detail
        var starDetail = transform.Find("Panel/Result/Body/Star Detail");
        if (starDetail != null) {
            _resultStarDetail = starDetail.gameObject;
            _cgResultStarDetail = starDetail.GetComponent<CanvasGroup>();
        }
        var attentionLevel = transform.Find("Panel/Result/Body/Star Detail/Action Category/Icons/Attention/Level");
        if (attentionLevel != null) {
            _txtResultAttentionLevel = attentionLevel.GetComponent<TextMeshProUGUI>();
        }
        var devastatorLevel = transform.Find("Panel/Result/Body/Star Detail/Action Category/Icons/Devastator/Level");
        if (devastatorLevel != null) {
            _txtResultDevastatorLevel = devastatorLevel.GetComponent<TextMeshProUGUI>();
        }
        var criminalLevel = transform.Find("Panel/Result/Body/Star Detail/Action Category/Icons/Criminal/Level");
        if (criminalLevel != null) {
            _txtResultCriminalLevel = criminalLevel.GetComponent<TextMeshProUGUI>();
        }
        var apCount = transform.Find("Panel/Result/Body/Star Detail/Action Category/Count");
        if (apCount != null) {
            _txtResultAPCount = apCount.GetComponent<TextMeshProUGUI>();
        }
        var mapCount = transform.Find("Panel/Result/Body/Star Detail/Map/Count");
        if (mapCount != null) {
            _txtResultMapItemCount = mapCount.GetComponent<TextMeshProUGUI>();
        }
        var viewerGiftCount = transform.Find("Panel/Result/Body/Star Detail/Viewer/Count");
        if (viewerGiftCount != null) {
            _txtResultViewerGiftCount = viewerGiftCount.GetComponent<TextMeshProUGUI>();
        }
        var recordCount = transform.Find("Panel/Result/Body/Star Detail/New Record/Count");
        if (recordCount != null) {
            _txtResultRecordCount = recordCount.GetComponent<TextMeshProUGUI>();
        }
        var skillCount = transform.Find("Panel/Result/Body/Star Detail/Skill/Count");
        if (skillCount != null) {
            _txtResultSkillCount = skillCount.GetComponent<TextMeshProUGUI>();
        }
        var commissionTitle = transform.Find("Panel/Result/Body/Star Detail/Commission/Title");
        if (commissionTitle != null) {
            _txtResultCommissionTitle = commissionTitle.GetComponent<TextMeshProUGUI>();
        }
        var commissionCount = transform.Find("Panel/Result/Body/Star Detail/Commission/Count");
        if (commissionCount != null) {
            _txtResultCommissionCount = commissionCount.GetComponent<TextMeshProUGUI>();
        }

        // [Like] category detail
        var likeDetail = transform.Find("Panel/Result/Body/Like Detail");
        if (likeDetail != null) {
            _resultLikeDetail = likeDetail.gameObject;
            _cgResultLikeDetail = likeDetail.GetComponent<CanvasGroup>();
        }
        var basicLike = transform.Find("Panel/Result/Body/Like Detail/Basic/Count");
        if (basicLike != null) {
            _txtResultLikeBasicCount = basicLike.GetComponent<TextMeshProUGUI>();
        }
        var bonusLikeTitle = transform.Find("Panel/Result/Body/Like Detail/Bonus/Title");
        if (bonusLikeTitle != null) {
            _txtResultLikeBonusTitle = bonusLikeTitle.GetComponent<TextMeshProUGUI>();
        }
        var bonusLikeCount = transform.Find("Panel/Result/Body/Like Detail/Bonus/Count");
        if (bonusLikeCount != null) {
            _txtResultLikeBonusCount = bonusLikeCount.GetComponent<TextMeshProUGUI>();
        }

        // Go-to-reward button .
        var resultNextButton = transform.Find("Panel/Result/Next Button");
        if (resultNextButton != null) {
            _resultNextButton = resultNextButton.gameObject;
        }

        // Ad button.
        var resultAdButton = transform.Find("Panel/Result/Ad Button");
        if (resultAdButton != null) {
            _resultAdButton = resultAdButton.gameObject;

            var button = resultAdButton.GetComponent<Button>();
            if (button != null) {
                // The listener hides the button and then asks CoreManager to show a rewarded ad,
                // which reports back through HandleNoCommissionAdResult.
                button.onClick.AddListener(() => {
                    OnClickAdButton();
                    CoreManager.Instance.ShowRewardAd(HandleNoCommissionAdResult);
                });
            }
        }
    }

    /// <summary>
    /// Resets the dynamic parts to zero or hidden before the Activate animation shows the panel, so
    /// the count-ups start from 0 and the buttons appear only when ResultPanelProcess allows them.
    /// </summary>
    private void InitiateResultPanel() {
        // Hide all dynamic GUIs.
        if (_newRecordMark != null) _newRecordMark.SetActive(false);
        if (_txtResultViewerCount != null) _txtResultViewerCount.SetText("0");
        if (_txtResultStarCount != null) _txtResultStarCount.SetText ("0");
        if (_txtResultLikeCount != null) _txtResultLikeCount.SetText ("0");
        if (_resultStarDetail != null) _resultStarDetail.SetActive (false);
        if (_resultLikeDetail != null) _resultLikeDetail.SetActive (false);
        if (_resultNextButton != null) _resultNextButton.SetActive(false);
        if (_resultAdButton != null) _resultAdButton.SetActive(false);
    }

    /// <summary>
    /// Fills the star breakdown rows after the count-ups: action levels, each income source, the
    /// record bonus and the commission. Each row is written only when its text and the shared
    /// builder both exist.
    /// </summary>
    private void UpdateStarDetail() {
        var sb = ResourceManager.Instance.StringBuilder;

        // Show detail panel.
        if (_resultStarDetail != null) _resultStarDetail.SetActive(true);

        // Update APM and AVL.
        Common.ActionProgressInfo progress;
        if (_txtResultAttentionLevel != null && sb != null) {
            // A category with no progress entry keeps whatever level text it already had.
            if (GameManager.Instance.GetActionProgress (Common.ActionCategory.Attention, out progress)) {
                sb.Length = 0;
                sb.AppendFormat("<size=-3>Lv.</size>{0}", progress.Level);
                _txtResultAttentionLevel.SetText(sb.ToString());
            }
        }
        if (_txtResultDevastatorLevel != null && sb != null) {
            if (GameManager.Instance.GetActionProgress (Common.ActionCategory.Devastator, out progress)) {
                sb.Length = 0;
                sb.AppendFormat("<size=-3>Lv.</size>{0}", progress.Level);
                _txtResultDevastatorLevel.SetText(sb.ToString());
            }
        }
        if (_txtResultCriminalLevel != null && sb != null) {
            if (GameManager.Instance.GetActionProgress (Common.ActionCategory.Criminal, out progress)) {
                sb.Length = 0;
                sb.AppendFormat("<size=-3>Lv.</size>{0}", progress.Level);
                _txtResultCriminalLevel.SetText(sb.ToString());
            }
        }

        // Update APS.
        if (_txtResultAPCount != null && sb != null) {
            sb.Length = 0;
            sb.AppendFormat("+{0:N0}", GameManager.Instance.StarIncomeActionProgress);
            _txtResultAPCount.SetText(sb.ToString());
        }

        // Update map item count.
        if (_txtResultMapItemCount != null && sb != null) {
            sb.Length = 0;
            sb.AppendFormat("+{0:N0}", GameManager.Instance.StarIncomeMapItem);
            _txtResultMapItemCount.SetText(sb.ToString());
        }

        // Update viewer gift count.
        if (_txtResultViewerGiftCount != null && sb != null) {
            sb.Length = 0;
            sb.AppendFormat("+{0:N0}", GameManager.Instance.StarIncomeViewer);
            _txtResultViewerGiftCount.SetText(sb.ToString());
        }

        // Update new record gift count.
        if (_txtResultRecordCount != null && sb != null) {
            int viewerCount = GameManager.Instance.CurrentViewerCount;
            int viewerRecord = _prevPlatformInfo.ViewerRecord;
            // Uses the same strict comparison as ProcessInitialIncome, so this row shows the bonus
            // only when it was actually added.
            int reward = (viewerCount > viewerRecord) ? Common.Globals.NewRecordReward : 0;

            sb.Length = 0;
            sb.AppendFormat("+{0:N0}", reward);
            _txtResultRecordCount.SetText(sb.ToString());
        }

        // Update skill count.
        if (_txtResultSkillCount != null && sb != null) {
            sb.Length = 0;
            sb.AppendFormat("+{0:N0}", GameManager.Instance.StarIncomeSkill);
            _txtResultSkillCount.SetText(sb.ToString());
        }

        // Update commission title.
        float commissionPercent = CoreManager.Instance.CalculatePlatformCommission();
        if (_txtResultCommissionTitle != null && sb != null) {
            string commission = ScriptLocalization.Get("Common/commission");

            sb.Length = 0;
            // D2 pads the rounded percent to two digits, so 5 percent shows as (05%). The rounding
            // is for the title only; the deducted amount below uses the unrounded value.
            sb.AppendFormat("{0} ({1:D2}%)", commission, Mathf.RoundToInt(commissionPercent));
            _txtResultCommissionTitle.SetText(sb.ToString());
        }

        // Update commission count.
        if (_txtResultCommissionCount != null && sb != null) {
            // This uses ProcessInitialIncome's commission formula, grouped the same way (stars *
            // percent * 0.01f, as float), so the shown deduction matches what was withheld.
            int commissionValue = Mathf.FloorToInt (_originalStarCount * commissionPercent * 0.01f);
            sb.Length = 0;
            sb.AppendFormat("-{0:N0}", commissionValue);
            // Red marks the amount as a deduction. The finished-ad callback turns it green and
            // shows it as a refund.
            _txtResultCommissionCount.color = new Color (1f, 0.102f, 0f, 1f);
            _txtResultCommissionCount.SetText(sb.ToString());
        }
    }

    /// <summary>
    /// Fills the like breakdown with the round's likes and the viewer bonus, using the same numbers
    /// ResultLikeCountProcess totals.
    /// </summary>
    private void UpdateLikeDetail() {
        var sb = ResourceManager.Instance.StringBuilder;
        int likeCount = GameManager.Instance.CurrentLikeCount;
        float viewerBonus = CoreManager.Instance.GetUserStatus(Common.UserStatusType.Like_Result_Bonus);

        // Show detail panel.
        if (_resultLikeDetail != null) _resultLikeDetail.SetActive(true);

        // Update basic.
        if (_txtResultLikeBasicCount != null && sb != null) {
            sb.Length = 0;
            sb.AppendFormat("+{0:N0}", likeCount);
            _txtResultLikeBasicCount.SetText(sb.ToString());
        }

        // Update rate.
        if (_txtResultLikeBonusTitle != null && sb != null) {
            string rate = ScriptLocalization.Get("InGame/res_viewer_bonus");

            sb.Length = 0;
            // F1 shows the bonus rate with one decimal, for example 2.5.
            sb.AppendFormat("{0} (<sprite=12>x{1:F1}%)", rate, viewerBonus);
            _txtResultLikeBonusTitle.SetText(sb.ToString());
        }

        // Update bonus count.
        if (_txtResultLikeBonusCount != null && sb != null) {
            int viewerCount = GameManager.Instance.CurrentViewerCount;
            // Repeats the rounded-up bonus formula from ProcessInitialIncome, so this row matches
            // the likes granted.
            int likeBonus = Mathf.CeilToInt (viewerCount * (viewerBonus * 0.01f));

            sb.Length = 0;
            sb.AppendFormat("+{0:N0}", likeBonus);
            _txtResultLikeBonusCount.SetText(sb.ToString());
        }
    }

    /// <summary>
    /// Runs the result phase. The ranking and the count-ups start together, the detail rows fade in
    /// after the viewer count finishes, and the buttons appear half a second after the ad step.
    /// </summary>
    private IEnumerator ResultPanelProcess() {
        StartCoroutine (RankingProcess ());
        StartCoroutine (ResultLikeCountProcess ());
        StartCoroutine (ResultStarCountProcess ());
        // Only the viewer count-up is awaited. The star and like count-ups and the ranking run
        // alongside it and may finish later.
        yield return StartCoroutine (ResultViewerCountProcess ());

        UpdateStarDetail ();
        UpdateLikeDetail ();
        yield return StartCoroutine (ResultDetailProcess ());

        CoreManager.Instance.ProcessResultAd ();

        yield return new WaitForSeconds (0.5f);

        if (_resultNextButton != null) _resultNextButton.SetActive(true);
        // The ad button appears only when the total before commission is at least 25 stars.
        if (_originalStarCount >= 25 && _resultAdButton != null) _resultAdButton.SetActive(true);
    }

    /// <summary>
    /// Counts the viewer text up from 0 at a speed tied to the gap that remains, then writes the
    /// exact total and stops the looping sound.
    /// </summary>
    private IEnumerator ResultViewerCountProcess() {
        MasterAudio.PlaySoundAndForget ("GUI_Ingame_Score");
        int count = GameManager.Instance.CurrentViewerCount;
        int current = 0;

        while (current < count) {
            // Calculate increment based on frame time.
            float factor = (count - current) * 2.5f + 10f;
            int variation = Mathf.RoundToInt (factor * Time.deltaTime);
            current = Mathf.Min (count, current + (variation + 5));

            if (_txtResultViewerCount != null) {
                _txtResultViewerCount.SetText (current.ToString ("N0"));
            }

            // Found new viewer record! show.
            if (current > _prevPlatformInfo.ViewerRecord) {
                if (_newRecordMark != null && !_newRecordMark.activeSelf) {
                    MasterAudio.PlaySoundAndForget ("GUI_Ingame_NewRecord");
                    _newRecordMark.SetActive (true);
                }
            }
            yield return null;
        }

        // Exactly display final viewer count.
        if (_txtResultViewerCount != null) _txtResultViewerCount.SetText(count.ToString("N0"));
        MasterAudio.StopAllOfSound ("GUI_Ingame_Score");
    }

    /// <summary>
    /// Counts the star text up to the amount granted after commission, the same way the viewer
    /// count-up does.
    /// </summary>
    private IEnumerator ResultStarCountProcess() {
        float commissionPercent = CoreManager.Instance.CalculatePlatformCommission();
        // This must use ProcessInitialIncome's formula and grouping, or in float the shown total
        // would differ from the stars actually granted.
        int commission = Mathf.FloorToInt (_originalStarCount * commissionPercent * 0.01f);
        int finalStarCount = Mathf.Max (0, _originalStarCount - commission);
        int current = 0;

        while (current < finalStarCount) {
            // Calculate increment based on frame time.
            float factor = (finalStarCount - current) * 7.5f + 10f;
            int variation = Mathf.RoundToInt (factor * Time.deltaTime);
            current = Mathf.Min (finalStarCount, current + (variation + 5));

            if (_txtResultStarCount != null) {
                _txtResultStarCount.SetText (current.ToString ("N0"));
            }

            yield return null;
        }

        if (_txtResultStarCount != null) _txtResultStarCount.SetText(finalStarCount.ToString("N0"));
    }

    /// <summary>
    /// Counts the like text up to the round's likes plus the rounded-up viewer bonus, the same
    /// total ProcessInitialIncome grants.
    /// </summary>
    private IEnumerator ResultLikeCountProcess() {
        int viewerCount = GameManager.Instance.CurrentViewerCount;
        int originalLikeCount = GameManager.Instance.CurrentLikeCount;
        float viewerBonus = CoreManager.Instance.GetUserStatus(Common.UserStatusType.Like_Result_Bonus);
        int likeBonus = Mathf.CeilToInt (viewerCount * (viewerBonus * 0.01f));
        int finalLikeCount = originalLikeCount + likeBonus;
        int current = 0;

        while (current < finalLikeCount) {
            // Calculate increment based on frame time.
            float factor = (finalLikeCount - current) * 7.5f + 10f;
            int variation = Mathf.RoundToInt (factor * Time.deltaTime);
            current = Mathf.Min (finalLikeCount, current + (variation + 5));

            if (_txtResultLikeCount != null) {
                _txtResultLikeCount.SetText (current.ToString ("N0"));
            }

            yield return null;
        }

        if (_txtResultLikeCount != null) _txtResultLikeCount.SetText(finalLikeCount.ToString("N0"));
    }

    /// <summary>
    /// Fades both detail groups in together from fully transparent.
    /// </summary>
    private IEnumerator ResultDetailProcess() {
        // Hide all details.
        if (_cgResultStarDetail != null) _cgResultStarDetail.alpha = 0f;
        if (_cgResultLikeDetail != null) _cgResultLikeDetail.alpha = 0f;

        // Show detail rows.
        float alpha = 0f;
        // At 1.2 per second, the rows reach 0.98 in about 0.82 seconds. The loop then sets full
        // opacity so that no partial alpha is left.
        while (alpha < 0.98f) {
            float amount = 1.2f * Time.deltaTime;
            alpha = Mathf.Clamp01 (alpha + amount);
            if (_cgResultStarDetail != null) _cgResultStarDetail.alpha = alpha;
            if (_cgResultLikeDetail != null) _cgResultLikeDetail.alpha = alpha;
            yield return null;
        }
        if (_cgResultStarDetail != null) _cgResultStarDetail.alpha = 1f;
        if (_cgResultLikeDetail != null) _cgResultLikeDetail.alpha = 1f;
    }
    #endregion // "Result"

    #region "Reward"
    /// <summary>
    /// The per-slot UI of the five reward cards. Any field may be null when its child object is
    /// missing.
    /// </summary>
    private struct RewardGUI {
        public GameObject Check;
        public GameObject Active;
        public GameObject Next;
        public GameObject NextUnderline;
        public GameObject Count;
        public GameObject AchievedEffect;
        public Image ImgIcon;
        public TextMeshProUGUI TxtThreshold;
        public TextMeshProUGUI TxtCount;
    }

    /// <summary>
    /// Caches the gauge, the final-reward slot and the five reward cards.
    /// </summary>
    private void InitializeRewardPanel() {
        _rewardGUI = new Dictionary<int, RewardGUI> (5);

        // Panel.
        var panel = transform.Find ("Panel/Reward");
        if (panel != null) {
            _rewardPanel = panel.gameObject;
            _rttrRewardPanel = panel as RectTransform;
        }

        // [Progress] category
        var gauge = transform.Find("Panel/Reward/Body/Progress/Current");
        if (gauge != null) {
            _rttrRewardGauge = gauge as RectTransform;
            if (_rttrRewardGauge != null) {
                // The gauge's layout width is taken as its full width; every later gauge width is
                // a fraction of it.
                _kDefaultRewardGaugeSize = _rttrRewardGauge.sizeDelta;
            }
        }
        var slider = transform.Find("Panel/Reward/Body/Progress/Slider");
        if (slider != null) {
            _rttrRewardSlider = slider as RectTransform;
        }
        var viewer = transform.Find("Panel/Reward/Body/Viewer/Count");
        if (viewer != null) {
            _txtRewardViewerCount = viewer.GetComponent<TextMeshProUGUI>();
        }
        var sliderCount = transform.Find("Panel/Reward/Body/Progress/Slider/Count/Count");
        if (sliderCount != null) {
            _txtRewardSliderCount = sliderCount.GetComponent<TextMeshProUGUI>();
        }
        var finalReward = transform.Find("Panel/Reward/Body/Progress/Final Reward/");
        if (finalReward != null) {
            _animatorFinalSlot = finalReward.GetComponent<Animator>();
        }
        var finalRewardIcon = transform.Find("Panel/Reward/Body/Progress/Final Reward/Icon");
        if (finalRewardIcon != null) {
            _imgRewardFinalIcon = finalRewardIcon.GetComponent<Image>();
        }
        var finalRewardCount = transform.Find("Panel/Reward/Body/Progress/Final Reward/Count");
        if (finalRewardCount != null) {
            _txtRewardFinalCount = finalRewardCount.GetComponent<TextMeshProUGUI>();
        }
        var finalRewardCheck = transform.Find("Panel/Reward/Body/Progress/Final Reward/Check");
        if (finalRewardCheck != null) {
            _rewardFinalCheck = finalRewardCheck.gameObject;
        }
        var finalRewardAchievedBack = transform.Find("Panel/Reward/Body/Progress/Final Reward/Achieved Back");
        if (finalRewardAchievedBack != null) {
            _rewardFinalAchievedBack = finalRewardAchievedBack.gameObject;
        }

        // [Reward] category
        var sb = ResourceManager.Instance.StringBuilder;
        // Without the shared builder, no slot paths can be formed, so the slots and the return
        // button are all left unset.
        if (sb == null) return;

        for (int i = 1; i <= 5; i++) {
            sb.Length = 0;
            sb.AppendFormat("Panel/Reward/Body/Rewards/Slot {0}", i);
            var rewardBody = transform.Find(sb.ToString());

            if (rewardBody == null) continue;
            RewardGUI info = new RewardGUI();

            var check = rewardBody.Find("Check");
            if (check != null) info.Check = check.gameObject;

            var active = rewardBody.Find("Active");
            if (active != null) info.Active = active.gameObject;

            var next = rewardBody.Find("Next");
            if (next != null) info.Next = next.gameObject;

            var nextUnderline = rewardBody.Find("Next Underline");
            if (nextUnderline != null) info.NextUnderline = nextUnderline.gameObject;

            var icon = rewardBody.Find("Icon");
            if (icon != null) info.ImgIcon = icon.GetComponent<Image>();

            var count = rewardBody.Find("Count");
            if (count != null) {
                info.Count = count.gameObject;
                info.TxtCount = count.GetComponent<TextMeshProUGUI>();
            }

            var threshold = rewardBody.Find("Threshold");
            if (threshold != null) info.TxtThreshold = threshold.GetComponent<TextMeshProUGUI>();

            var achievedEffect = rewardBody.Find("Achieved Effect");
            if (achievedEffect != null) {
                info.AchievedEffect = achievedEffect.gameObject;
                // The achieved effect starts hidden and shows only while
                // AchievedNormalRewardProcess runs.
                if (info.AchievedEffect != null) info.AchievedEffect.SetActive(false);
            }

            _rewardGUI.Add(i, info);
        }

        // Return button.
        var rewardReturnButton = transform.Find("Panel/Reward/Return Button");
        if (rewardReturnButton != null) {
            _rewardReturnButton = rewardReturnButton.gameObject;
        }
    }

    /// <summary>
    /// Sets up the reward panel at its state before this round. The viewer text shows this round's
    /// count, and the gauge and slider show the previous platform total against the final
    /// threshold.
    /// </summary>
    private void InitiateRewards() {
        if (_rewardGUI == null) return;

        GameDataEditor.GDEPlatformData pdata = CoreManager.Instance.GetCurrentPlatformData();
        if (pdata == null) return;

        var sb = ResourceManager.Instance.StringBuilder;

        // Update viewer count.
        int viewerCount = GameManager.Instance.CurrentViewerCount;
        int totalViewer = _prevPlatformInfo.TotalViewer;
        if (_txtRewardViewerCount != null) {
            _txtRewardViewerCount.SetText(viewerCount.ToString("N0"));
        }

        // Update slider.
        if (pdata.reward_6_threshold > 0) {
            // Example: a previous total of 3000 against a final threshold of 10000 gives a ratio
            // of 0.3, so the gauge is drawn at 30 percent of its full width and the slider sits at
            // that x. Clamp01 stops the gauge at full width once the total passes the threshold.
            float ratio = Mathf.Clamp01(totalViewer / (float)pdata.reward_6_threshold);
            float width = _kDefaultRewardGaugeSize.x * ratio;
            if (_rttrRewardGauge != null) {
                _rttrRewardGauge.sizeDelta = new Vector2(width, _rttrRewardGauge.sizeDelta.y);
            }
            if (_rttrRewardSlider != null) {
                Vector2 ap = _rttrRewardSlider.anchoredPosition;
                _rttrRewardSlider.anchoredPosition = new Vector2(width, ap.y);
            }
        }
        if (_txtRewardSliderCount != null) {
            _txtRewardSliderCount.SetText(totalViewer.ToString("N0"));
        }

        // Update final reward data.
        if (_imgRewardFinalIcon != null) {
            int category = pdata.reward_6_category;
            string rkey = pdata.reward_6_string;
            _imgRewardFinalIcon.sprite = GameLogicUtility.GetRewardItemIcon(category, rkey);
        }
        // The final slot shows its check and background only if the sixth reward was already
        // achieved before this round.
        if (_rewardFinalCheck != null) _rewardFinalCheck.SetActive(_prevPlatformInfo.AchieveReward6);
        if (_rewardFinalAchievedBack != null) _rewardFinalAchievedBack.SetActive(_prevPlatformInfo.AchieveReward6);
        if (_txtRewardFinalCount != null && sb != null) {
            sb.Length = 0;
            sb.AppendFormat("<sprite=12> {0:N0}", pdata.reward_6_threshold);
            _txtRewardFinalCount.SetText(sb.ToString());
        }

        // Update reward slot data.
        for (int i = 1; i <= 5; i++) {
            UpdateRewardSlot(i);
        }

        // Hide go-to-lobby button.
        if (_rewardReturnButton != null) _rewardReturnButton.SetActive(false);
    }

    /// <summary>
    /// Redraws one reward card from platform data and the achievement flags. It is called again
    /// after every threshold crossing, so the "next" marker moves along with progress.
    /// </summary>
    private void UpdateRewardSlot(int slot_index) {
        RewardGUI rgui;
        if (!_rewardGUI.TryGetValue(slot_index, out rgui)) return;

        GameDataEditor.GDEPlatformData pdata = CoreManager.Instance.GetCurrentPlatformData();
        if (pdata == null) return;

        var sb = ResourceManager.Instance.StringBuilder;
        // The slot that follows the highest achieved one gets the Next marker, its underline and
        // the white threshold color.
        int nextRewardSlotIndex = GetNextRewardSlotIndex();
        bool isNext = (nextRewardSlotIndex == slot_index);
        int category = 0;
        int threshold = 0;
        int amount = 0;
        string additionalKey = string.Empty;
        bool achieved = false;
        switch (slot_index) {
        case 1:
            category = pdata.reward_1_category;
            threshold = pdata.reward_1_threshold;
            amount = pdata.reward_1_int;
            additionalKey = pdata.reward_1_string;
            achieved = _prevPlatformInfo.AchieveReward1;
            break;
        case 2:
            category = pdata.reward_2_category;
            threshold = pdata.reward_2_threshold;
            amount = pdata.reward_2_int;
            additionalKey = pdata.reward_2_string;
            achieved = _prevPlatformInfo.AchieveReward2;
            break;
        case 3:
            category = pdata.reward_3_category;
            threshold = pdata.reward_3_threshold;
            amount = pdata.reward_3_int;
            additionalKey = pdata.reward_3_string;
            achieved = _prevPlatformInfo.AchieveReward3;
            break;
        case 4:
            category = pdata.reward_4_category;
            threshold = pdata.reward_4_threshold;
            amount = pdata.reward_4_int;
            additionalKey = pdata.reward_4_string;
            achieved = _prevPlatformInfo.AchieveReward4;
            break;
        case 5:
            category = pdata.reward_5_category;
            threshold = pdata.reward_5_threshold;
            amount = pdata.reward_5_int;
            additionalKey = pdata.reward_5_string;
            achieved = _prevPlatformInfo.AchieveReward5;
            break;
        case 6:
            category = pdata.reward_6_category;
            threshold = pdata.reward_6_threshold;
            amount = pdata.reward_6_int;
            additionalKey = pdata.reward_6_string;
            achieved = _prevPlatformInfo.AchieveReward6;
            break;
        default:
            break;
        }
        // A slot with no positive threshold is left exactly as it was.
        if (threshold <= 0) return;

        // Check and Active are opposites: an achieved slot shows its check, and an open slot shows
        // its active frame.
        if (rgui.Check != null) rgui.Check.SetActive(achieved);
        if (rgui.Active != null) rgui.Active.SetActive(!achieved);
        if (rgui.Next != null) rgui.Next.SetActive(nextRewardSlotIndex == slot_index);
        if (rgui.NextUnderline != null) rgui.NextUnderline.SetActive(nextRewardSlotIndex == slot_index);
        if (rgui.ImgIcon != null) rgui.ImgIcon.sprite = GameLogicUtility.GetRewardItemIcon(category, additionalKey);
        if (rgui.TxtThreshold != null && sb != null) {
            sb.Length = 0;
            sb.AppendFormat("<sprite=12> {0:N0}", threshold);

            Color textColor = (isNext) ? _kNextRewardCountColor : _kDefaultRewardCountColor;
            rgui.TxtThreshold.SetText(sb.ToString());
            rgui.TxtThreshold.color = textColor;
        }
        if (rgui.AchievedEffect != null) rgui.AchievedEffect.SetActive(false);
        // Reward cards and gift boxes show a "+amount" count. These same categories get no pop-up
        // notice (see ProcessRewardNotification).
        if (category == (int)Common.RewardCategory.RewardCard || category == (int)Common.RewardCategory.GiftBox) {
            if (rgui.Count != null) rgui.Count.SetActive(true);
            if (rgui.TxtCount != null && sb != null) {
                sb.Length = 0;
                sb.AppendFormat("+{0:N0}", amount);
                rgui.TxtCount.SetText(sb.ToString());
            }
        } else {
            if (rgui.Count != null) rgui.Count.SetActive(false);
        }
    }
    #endregion // "Reward"

    /// <summary>
    /// Returns the slot after the highest achieved one, checking from 6 down, so lower flags are
    /// not consulted once a higher one is set. Example: with reward 3 achieved, the result is 4.
    /// The result is 7 when the sixth is achieved, and 1 when none is.
    /// </summary>
    private int GetNextRewardSlotIndex() {
        if (_prevPlatformInfo.AchieveReward6) {
            return 7;
        } else if (_prevPlatformInfo.AchieveReward5) {
            return 6;
        } else if (_prevPlatformInfo.AchieveReward4) {
            return 5;
        } else if (_prevPlatformInfo.AchieveReward3) {
            return 4;
        } else if (_prevPlatformInfo.AchieveReward2) {
            return 3;
        } else if (_prevPlatformInfo.AchieveReward1) {
            return 2;
        } else {
            return 1;
        }
    }

    #region Progressing reward slot and related
    /// <summary>
    /// True only when the running total has reached that slot's threshold and the slot has a
    /// positive category. Any index outside 1 to 6, including 7, returns false.
    /// </summary>
    private bool CheckExceedProgressThreshold(int next_index, int count) {
        GameDataEditor.GDEPlatformData pdata = CoreManager.Instance.GetCurrentPlatformData();
        if (pdata == null) return false;

        switch (next_index) {
        case 1:
            if (count >= pdata.reward_1_threshold && pdata.reward_1_category > 0) return true;
            break;
        case 2:
            if (count >= pdata.reward_2_threshold && pdata.reward_2_category > 0) return true;
            break;
        case 3:
            if (count >= pdata.reward_3_threshold && pdata.reward_3_category > 0) return true;
            break;
        case 4:
            if (count >= pdata.reward_4_threshold && pdata.reward_4_category > 0) return true;
            break;
        case 5:
            if (count >= pdata.reward_5_threshold && pdata.reward_5_category > 0) return true;
            break;
        case 6:
            if (count >= pdata.reward_6_threshold && pdata.reward_6_category > 0) return true;
            break;
        }
        return false;
    }

    /// <summary>
    /// Sets the achievement flag on _prevPlatformInfo, which GetNextRewardSlotIndex and
    /// UpdateRewardSlot read. An index outside 1 to 6 changes nothing.
    /// </summary>
    private void MarkProgressRewardAchieved(int slot_index) {
        switch (slot_index) {
        case 1:
            _prevPlatformInfo.AchieveReward1 = true;
            break;
        case 2:
            _prevPlatformInfo.AchieveReward2 = true;
            break;
        case 3:
            _prevPlatformInfo.AchieveReward3 = true;
            break;
        case 4:
            _prevPlatformInfo.AchieveReward4 = true;
            break;
        case 5:
            _prevPlatformInfo.AchieveReward5 = true;
            break;
        case 6:
            _prevPlatformInfo.AchieveReward6 = true;
            break;
        }
    }

    /// <summary>
    /// The return button appears after the gauge run ends, including its early exits when platform
    /// data or the final threshold is missing.
    /// </summary>
    private IEnumerator RewardPanelProcess() {
        yield return StartCoroutine (RewardGaugeProcess ());

        if (_rewardReturnButton != null) _rewardReturnButton.SetActive(true);
    }

    /// <summary>
    /// Shows a slot's achieved effect with a sound for two seconds. Several of these can run at
    /// once when a single step crosses more than one threshold.
    /// </summary>
    private IEnumerator AchievedNormalRewardProcess(int slot_index) {
        RewardGUI rgui;
        if (!_rewardGUI.TryGetValue(slot_index, out rgui)) yield break;

        // Emit effect.
        if (rgui.AchievedEffect != null) rgui.AchievedEffect.SetActive(true);

        // Play effect sound.
        MasterAudio.PlaySoundAndForget ("GUI_Ingame_Reward_Get");

        // Just wait for a few seconds.
        yield return new WaitForSeconds(2f);

        // Hide effect again.
        if (rgui.AchievedEffect != null) rgui.AchievedEffect.SetActive(false);
    }

    /// <summary>
    /// The 1.65-second wait lets the Achieved clip play before the check and background appear.
    /// </summary>
    private IEnumerator AchievedFinalRewardProcess() {
        // Play animation first.
        if (_animatorFinalSlot != null) {
            _animatorFinalSlot.SetTrigger("Achieved");
        }
        MasterAudio.PlaySoundAndForget ("GUI_Ingame_Reward_Get");

        // Wait for the animation is ended.
        yield return new WaitForSeconds(1.65f);

        // Show check marker and background.
        if (_rewardFinalCheck != null) _rewardFinalCheck.SetActive(true);
        if (_rewardFinalAchievedBack != null) _rewardFinalAchievedBack.SetActive(true);
    }

    /// <summary>
    /// Pours this round's viewers from the viewer text into the slider total, speeding up each
    /// frame. Each threshold crossed marks its slot, redraws the cards, queues a notification and
    /// plays that slot's effect.
    /// </summary>
    private IEnumerator RewardGaugeProcess() {
        GameDataEditor.GDEPlatformData pdata = CoreManager.Instance.GetCurrentPlatformData();
        if (pdata == null) yield break;

        int maxViewerCount = pdata.reward_6_threshold;
        int totalViewerStart = _prevPlatformInfo.TotalViewer;
        if (maxViewerCount <= 0) yield break;

        int viewerCount = GameManager.Instance.CurrentViewerCount;
        int remain = viewerCount;
        int sliderCount = totalViewerStart;
        float acceleration = 0f;
        int next = GetNextRewardSlotIndex ();

        MasterAudio.PlaySoundAndForget ("GUI_Ingame_Score");
        while (remain > 0) {
            // Following formula "f(x)=x+500 (* Time.deltaTime, x is acceleration value)".
            acceleration += 1500f * Time.deltaTime;
            int amount = Mathf.FloorToInt((acceleration + 500f) * Time.deltaTime);
            amount = Mathf.Min(remain, amount);

            remain -= amount;
            sliderCount += amount;

            // Update viewer count.
            if (_txtRewardViewerCount != null) {
                // The viewer text counts down as viewers move into the slider total.
                _txtRewardViewerCount.SetText(remain.ToString("N0"));
            }

            // Update slider.
            float ratio = Mathf.Clamp01 (sliderCount / (float)maxViewerCount);
            float width = _kDefaultRewardGaugeSize.x * ratio;
            if (_rttrRewardGauge != null) {
                _rttrRewardGauge.sizeDelta = new Vector2(width, _rttrRewardGauge.sizeDelta.y);
            }
            if (_rttrRewardSlider != null) {
                Vector2 ap = _rttrRewardSlider.anchoredPosition;
                _rttrRewardSlider.anchoredPosition = new Vector2(width, ap.y);
            }
            if (_txtRewardSliderCount != null) {
                _txtRewardSliderCount.SetText(sliderCount.ToString("N0"));
            }

            // Exceed reward threshold! Mark as achieved, every slot that this step passes.
            while (CheckExceedProgressThreshold(next, sliderCount)) {
                int idx = next;
                next++;

                // Update rewards.
                MarkProgressRewardAchieved(idx);
                for (int i = 1; i <= 5; i++) {
                    UpdateRewardSlot(i);
                }

                // Process to final reward.
                if (_prevPlatformInfo.AchieveReward6) {
                    ProcessRewardNotification(6);
                    StartCoroutine(AchievedFinalRewardProcess());

                } else {
                    ProcessRewardNotification(idx);
                    StartCoroutine(AchievedNormalRewardProcess(idx));
                }
            }

            yield return null;
        }

        // Update viewer count as zero.
        if (_txtRewardViewerCount != null) {
            _txtRewardViewerCount.SetText("0");
        }
        
        // Update slider as final.
        int ftotal = totalViewerStart + viewerCount;
        float fratio = Mathf.Clamp01(ftotal / (float)maxViewerCount);
        float fwidth = _kDefaultRewardGaugeSize.x * fratio;
        if (_rttrRewardGauge != null) {
            _rttrRewardGauge.sizeDelta = new Vector2 (fwidth, _rttrRewardGauge.sizeDelta.y);
        }
        if (_rttrRewardSlider != null) {
            Vector2 ap = _rttrRewardSlider.anchoredPosition;
            _rttrRewardSlider.anchoredPosition = new Vector2 (fwidth, ap.y);
        }
        if (_txtRewardSliderCount != null) {
            _txtRewardSliderCount.SetText(ftotal.ToString("N0"));
        }

        MasterAudio.StopAllOfSound ("GUI_Ingame_Score");
    }
    #endregion // Progressing reward slot and related

    #region "Ranking"
    /// <summary>
    /// Caches the ranking panel and its texts and creates the reusable form container.
    /// </summary>
    private void InitializeRankingPanel() {
        _wwwContainer = new Dictionary<string, string>();

        // Panel.
        var panel = transform.Find("Ranking");
        if (panel != null) {
            _rttrRankingPanel = panel as RectTransform;
        }
        var rankCount = transform.Find("Ranking/Ranking");
        if (rankCount != null) {
            _txtRankingCount = rankCount.GetComponent<TextMeshProUGUI>();
        }
        var rankScore = transform.Find("Ranking/Score");
        if (rankScore != null) {
            _txtRankingScore = rankScore.GetComponent<TextMeshProUGUI>();
        }
    }

    /// <summary>
    /// Posts the platform's total viewers to the leaderboard server and reports the same score to
    /// the platform's social leaderboard. RankingProcess shows the reply.
    /// </summary>
    private void SendMyScore() {
        if (_wwwContainer == null) return;

        // Get current platform info (includes this round).
        Common.PlatformInfo currentInfo;
        if (!CoreManager.Instance.GetCurrentPlatformInfo(out currentInfo)) {
            return;
        }
        
        GameDataEditor.GDEPlatformData pdata = CoreManager.Instance.GetCurrentPlatformData();
        if (pdata == null) return;

        _rankingResult = null;
        _receiveRanking = false;
        // The score is the platform's total viewers after ProcessPlatformProgress, not this
        // round's count.
        int score = currentInfo.TotalViewer;

        _wwwContainer.Clear();
        _wwwContainer.Add("leaderboard", pdata.lb_name);
        _wwwContainer.Add("userid", CoreManager.Instance.UUID);
        _wwwContainer.Add("score", score.ToString());

        string url = "http://ranking.example:3000/ranking/add";
        // The callback only stores the parsed result and sets _receiveRanking. RankingProcess
        // reads them on a later frame.
        CoreManager.Instance.Post(url, _wwwContainer, (string text) => {
            JsonSerializerSettings settings = new JsonSerializerSettings() {
                TypeNameHandling = TypeNameHandling.None
            };
            _rankingResult = JsonConvert.DeserializeObject<Common.ObjectModel.RankingResultInfo>(text, settings);
            _receiveRanking = true;
        });
        Social.ReportScore (score, pdata.lb_id_google, (bool success) => {
            // Nothing to do.
        });
    }

    /// <summary>
    /// Waits for the leaderboard reply, records the new ranking, fills the panel, slides it in from
    /// the right, holds it for 8 seconds and slides it back out.
    /// </summary>
    private IEnumerator RankingProcess() {
        if (_rttrRankingPanel != null) _rttrRankingPanel.anchoredPosition = _kRankingEnterStartPosition;

        // Waiting for finish score updating.
        float timeElapsed = 0f;
        // Leaves only once the reply has arrived and at least 2 seconds have passed, so the panel
        // never enters sooner than 2 seconds after the result phase starts.
        while (!_receiveRanking || timeElapsed < 2f) {
            timeElapsed += Time.deltaTime;
            yield return null;
        }
        if (_rankingResult == null) {
            yield break;
        }

        Common.PlatformInfo info;
        if (!CoreManager.Instance.GetCurrentPlatformInfo(out info)) {
            yield break;
        }

        // Update ranking information.
        int lastRanking = info.CurrentRanking;
        // The server's Ranking value is shown with 1 added, treating it as zero-based.
        int currentRanking = _rankingResult.Ranking + 1;
        CoreManager.Instance.UpdateCurrentPlatformRanking(currentRanking);

        var sb = ResourceManager.Instance.StringBuilder;
        if (_txtRankingCount != null && sb != null) {
            // Example: a previous rank of 10 and a new rank of 7 give a rise of 3, shown in green
            // after #7. A previous rank of 0 counts as none, so no rise is shown.
            int rising = (lastRanking > 0) ? (lastRanking - currentRanking) : (0);

            sb.Length = 0;
            if (rising > 0) {
                sb.AppendFormat("#{0:N0} <#3ade03>(<sprite=14>{1:N0})</color>", currentRanking, rising);
            } else {
                sb.AppendFormat("#{0:N0}", currentRanking);
            }

            _txtRankingCount.SetText(sb.ToString());
        }

        if (_txtRankingScore != null && sb != null) {
            sb.Length = 0;
            sb.AppendFormat("<sprite=12> {0:N0}", info.TotalViewer);
            _txtRankingScore.SetText(sb.ToString());
        }

        // Open ranking panel using slide effect.
        MasterAudio.PlaySoundAndForget ("GUI_Ingame_Rank_Enter");
        if (_rttrRankingPanel == null) yield break;

        // Slide to destination.
        Vector2 ap = _rttrRankingPanel.anchoredPosition;
        float acceleration = 0f;
        // The slide speeds up each frame. Max keeps x from passing the destination, so the loop
        // ends within one unit of it.
        while (Mathf.Abs(ap.x - _kRankingEnterDestPosition.x) > 1f) {
            acceleration += 1200f * Time.deltaTime;
            float amount = (acceleration + 800f) * Time.deltaTime;
            ap.x = Mathf.Max(ap.x - amount, _kRankingEnterDestPosition.x);
            _rttrRankingPanel.anchoredPosition = ap;
            yield return null;
        }
        _rttrRankingPanel.anchoredPosition = _kRankingEnterDestPosition;

        // Waiting for a time.
        yield return new WaitForSeconds(8f);

        // Close ranking panel using slide effect.
        ap = _rttrRankingPanel.anchoredPosition;
        acceleration = 0f;
        while (Mathf.Abs(ap.x - _kRankingEnterStartPosition.x) > 1f) {
            acceleration += 1200f * Time.deltaTime;
            float amount = (acceleration + 800f) * Time.deltaTime;
            ap.x = Mathf.Min(ap.x + amount, _kRankingEnterStartPosition.x);
            _rttrRankingPanel.anchoredPosition = ap;
            yield return null;
        }
        _rttrRankingPanel.anchoredPosition = _kRankingEnterStartPosition;
    }
    #endregion // "Ranking"

    #region "Notification"
    /// <summary>
    /// One queued reward pop-up: its category and the key used to find its icon and its text.
    /// </summary>
    private struct NotificationInfo {
        public int Category;
        public string DataKey;
    }

    private void InitializeNotification() {
        _notificationQueue = new List<NotificationInfo> ();

        var noti = transform.Find("Panel/Notification");
        if (noti != null) {
            _rttrNotification = noti as RectTransform;
        }
        var notiIcon = transform.Find("Panel/Notification/Icon");
        if (notiIcon != null) {
            _imgNotificationIcon = notiIcon.GetComponent<Image>();
        }
        var notiDesc = transform.Find("Panel/Notification/Description");
        if (notiDesc != null) {
            _txtNotificationDescription = notiDesc.GetComponent<TextMeshProUGUI>();
        }
    }

    /// <summary>
    /// Takes the oldest queued item, sets the banner's icon and text, and starts the slide. It runs
    /// only when nothing is showing.
    /// </summary>
    private void UpdateNotification() {
        if (_notificationQueue == null) return;
        if (_notificationQueue.Count <= 0) return;
        if (_onNotification) return;

        NotificationInfo noti = _notificationQueue[0];
        _notificationQueue.RemoveAt(0);

        // Update image.
        if (_imgNotificationIcon != null) {
            Sprite icon = GameLogicUtility.GetRewardItemIcon(noti.Category, noti.DataKey);
            _imgNotificationIcon.sprite = icon;
        }

        // Update text.
        UpdateNotificationText(noti);

        // Slide effect.
        StopCoroutine("SlideNotificationProcess");
        StartCoroutine("SlideNotificationProcess");
    }

    /// <summary>
    /// Queues a banner for a reached reward slot, reading its category and key from platform data.
    /// Reward cards and gift boxes are not queued.
    /// </summary>
    private void ProcessRewardNotification(int slot_index) {
        GameDataEditor.GDEPlatformData pdata = CoreManager.Instance.GetCurrentPlatformData();
        if (pdata == null) return;

        NotificationInfo info = new NotificationInfo();
        switch (slot_index) {
        case 1:
            info.Category = pdata.reward_1_category;
            info.DataKey = pdata.reward_1_string;
            break;
        case 2:
            info.Category = pdata.reward_2_category;
            info.DataKey = pdata.reward_2_string;
            break;
        case 3:
            info.Category = pdata.reward_3_category;
            info.DataKey = pdata.reward_3_string;
            break;
        case 4:
            info.Category = pdata.reward_4_category;
            info.DataKey = pdata.reward_4_string;
            break;
        case 5:
            info.Category = pdata.reward_5_category;
            info.DataKey = pdata.reward_5_string;
            break;
        case 6:
            info.Category = pdata.reward_6_category;
            info.DataKey = pdata.reward_6_string;
            break;
        default:
            break;
        }

        // Skip "other" packages.
        if (info.Category == (int)Common.RewardCategory.RewardCard || info.Category == (int)Common.RewardCategory.GiftBox) {
            return;
        }

        AddToNotificationQueue(info);
    }

    private void AddToNotificationQueue(NotificationInfo info) {
        if (_notificationQueue != null) _notificationQueue.Add(info);
    }

    /// <summary>
    /// Counts as zero when no queue exists, so the banner's hold loop can still finish.
    /// </summary>
    private int CalculateNotiQueueCount() {
        if (_notificationQueue == null) {
            return 0;
        }
        return _notificationQueue.Count;
    }

    /// <summary>
    /// Builds the banner description from the reward's data for vehicles, platforms and studio
    /// equipment. Other categories leave the text unchanged.
    /// </summary>
    private void UpdateNotificationText(NotificationInfo info) {
        if (_txtNotificationDescription == null) return;

        var sb = ResourceManager.Instance.StringBuilder;
        if (sb == null) return;

        string text = string.Empty;
        switch (info.Category) {
        case (int)Common.RewardCategory.Vehicle: {
                GameDataEditor.GDEVehicleData data;
                if (!CoreManager.Instance.GetVehicleData(info.DataKey, out data) || data == null) {
                    break;
                }

                sb.Length = 0;
                sb.AppendFormat("{0}", data.name);
                if (data.ability_1_key > 0) {
                    Common.UserStatusType stype = GameLogicUtility.ConvertToUserStatus(data.ability_1_key);
                    float value = data.ability_1_value;
                    sb.AppendFormat(" ({0})", GameLogicUtility.AssembleAbilityString(stype, value));
                }

                string reward = ScriptLocalization.Get("InGame/res_reward_desc_item");
                // The localized template holds a {VALUE} placeholder, which receives the built
                // name and ability.
                text = reward.Replace("{VALUE}", sb.ToString());
                break;
            }
        case (int)Common.RewardCategory.Platform: {
                GameDataEditor.GDEPlatformData data = CoreManager.Instance.GetPlatformData(info.DataKey);
                if (data == null) {
                    break;
                }

                sb.Length = 0;
                sb.AppendFormat("{0}", data.name);

                string reward = ScriptLocalization.Get("InGame/res_reward_desc_platform");
                text = reward.Replace("{VALUE}", sb.ToString());
                break;
            }
        case (int)Common.RewardCategory.StudioEquipment: {
                GameDataEditor.GDEStudioEquipmentData data = CoreManager.Instance.GetSEQData(info.DataKey);
                // Returns without setting text, so the banner keeps its previous description next
                // to the new icon.
                if (data == null) return;

                sb.Length = 0;
                sb.AppendFormat("{0}", ScriptLocalization.Get(data.name));
                if (data.ability_1_key > 0) {
                    Common.UserStatusType stype = GameLogicUtility.ConvertToUserStatus(data.ability_1_key);
                    float value = data.ability_1_value;
                    // The parenthesis opened here is closed either by the second ability or by the
                    // ")" after it.
                    sb.AppendFormat(" ({0}", GameLogicUtility.AssembleAbilityString(stype, value));
                }
                if (data.ability_2_key > 0) {
                    Common.UserStatusType stype = GameLogicUtility.ConvertToUserStatus(data.ability_2_key);
                    float value = data.ability_2_value;
                    // This yields Name (A, B) when both abilities exist, Name (B) when only the
                    // second exists, and, through the else branch, Name (A) when only the first
                    // exists.
                    string format = data.ability_1_key > 0 ? ", {0})" : " ({0})";
                    sb.AppendFormat(format, GameLogicUtility.AssembleAbilityString(stype, value));
                } else if (data.ability_1_key > 0) {
                    sb.Append(")");
                }

                string reward = ScriptLocalization.Get("InGame/res_reward_desc_item");
                text = reward.Replace("{VALUE}", sb.ToString());
                break;
            }
        default:
            break;
        }
        // When no case produced text, the previous description stays.
        if (!string.IsNullOrEmpty(text)) _txtNotificationDescription.SetText(text);
    }

    /// <summary>
    /// Slides the banner up, holds it and slides it back down, keeping _onNotification true for the
    /// whole run.
    /// </summary>
    private IEnumerator SlideNotificationProcess() {
        if (_rttrNotification == null) yield break;

        // Prevent overlapping render.
        if (_onNotification) yield break;
        _onNotification = true;

        // Slide to destination.
        Vector2 ap = _rttrNotification.anchoredPosition;
        float acceleration = 0f;
        _rttrNotification.anchoredPosition = _kNotiEnterStartPosition;
        while (Mathf.Abs(ap.y - _kNotiEnterDestPosition.y) > 1f) {
            acceleration += 600f * Time.deltaTime;
            float amount = (acceleration + 300f) * Time.deltaTime;
            ap.y = Mathf.Min(ap.y + amount, _kNotiEnterDestPosition.y);
            _rttrNotification.anchoredPosition = ap;
            yield return null;
        }
        _rttrNotification.anchoredPosition = _kNotiEnterDestPosition;

        // Waiting for certain amount. Prevent quickly disappeared, set 2.5 seconds as minimum time.
        float freezeTimeElapsed = 0f;
        // The banner holds for at least 2.5 seconds. If nothing is queued, it stays until 5
        // seconds. If an item is waiting after 2.5 seconds, it leaves at once so the next one can
        // show.
        while (freezeTimeElapsed < (3f - 0.5f) || 
            (freezeTimeElapsed < (5.5f - 0.5f) && CalculateNotiQueueCount() <= 0)) {

            freezeTimeElapsed += Time.deltaTime;
            yield return null;
        }

        // Slide out of detention area.
        ap = _rttrNotification.anchoredPosition;
        acceleration = 0f;
        while (Mathf.Abs(ap.y - _kNotiEnterStartPosition.y) > 1f) {
            acceleration += 600f * Time.deltaTime;
            // Leaving uses a base speed of 400 against 300 coming in, so the banner exits faster
            // than it enters.
            float amount = (acceleration + 400f) * Time.deltaTime;
            ap.y = Mathf.Max(ap.y - amount, _kNotiEnterStartPosition.y);
            _rttrNotification.anchoredPosition = ap;
            yield return null;
        }
        _rttrNotification.anchoredPosition = _kNotiEnterStartPosition;

        // Allow other notification.
        _onNotification = false;
    }
    #endregion // "Notification"

    #region "Result Ad" callback
    /// <summary>
    /// Only a finished ad gives the commission back once and shows the original star total. When
    /// the ad is skipped or fails, the commission stays deducted, and the button stays hidden.
    /// </summary>
    private void HandleNoCommissionAdResult(ShowResult result) {
        // Skipped and failed results only log; the star text, the commission text and the granted
        // stars stay as they were.
        switch (result)
        {
        case ShowResult.Finished:
            {
                var sb = ResourceManager.Instance.StringBuilder;
                if (_txtResultCommissionCount != null && sb != null) {
                    sb.Length = 0;
                    sb.AppendFormat("+{0:N0}", _starCommission);
                    // Green and a plus sign turn the commission row from a deduction into a
                    // refund.
                    _txtResultCommissionCount.color = new Color(0.071f, 0.757f, 0.043f, 1f);
                    _txtResultCommissionCount.SetText(sb.ToString());
                }
                if (_txtResultStarCount != null) {
                    _txtResultStarCount.SetText(_originalStarCount.ToString("N0"));
                }

                // Grants the withheld amount through the same UpdateStar call that
                // ProcessInitialIncome used. When the commission does not exceed the total, the
                // two grants add up to _originalStarCount.
                CoreManager.Instance.UpdateStar (_starCommission, true);
                break;
            }

        case ShowResult.Skipped:
            Debug.Log("The ad was skipped before reaching the end.");
            break;

        case ShowResult.Failed:
            Debug.LogError("The ad failed to be shown.");
            break;
        }
    }
    #endregion // "Result Ad" callback
}
