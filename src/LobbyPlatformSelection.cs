/*
 * Runs the lobby's region-and-platform picker: a horizontally scrolling row of region entries
 * built from RegionSequence, a sliding panel for the chosen platform, and a modal panel listing a
 * region's unlock conditions and rewards. ShowPanel loads entries once through the base coroutine,
 * and later calls jump straight to the current region. A drag past RegionChangeThreshold switches
 * region, then Update eases the content to its snap point and picks a default platform. Platform
 * choices pass through ProcessPlatformSelection, which fills the panel and queues a selection
 * event. EventManager listeners registered in Start feed input, activation results and window
 * open/close into the same paths.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Common;
using GameDataEditor;
using DarkTonic.MasterAudio;

/// <summary>
/// Builds on base ScrollSelection state (_entries, _currentEntryIndex, _snap, _dragging,
/// _snapPosition, _rttrContents, _sr), overriding loading, dragging and snapping, and layers the
/// platform and region panels on top.
/// </summary>
public class LobbyPlatformSelection : ScrollSelection 
{
    /// <summary>
    /// Horizontal distance, in content anchored-position units, that the content must move from
    /// where the drag began before OnDragging switches to the neighbouring region; with 20, a
    /// 25-unit move changes region and a 15-unit move does not.
    /// </summary>
    [Header("Resource Option")]
    public float RegionChangeThreshold = 20f;
    /// <summary>
    /// SnapOffset is added to every snap position the base class computes, shifting where an entry
    /// settles.
    /// </summary>
    [Header("Platform Info Panel")]
    public Vector2 SnapOffset = Vector2.zero;
    public Vector2 WallInfoPanelOffset = Vector2.zero; 
    /// <summary>
    /// Speed and acceleration of the info panel's vertical slide, in units per second and units per
    /// second squared; at least one must be positive, or the slide loop never moves y toward
    /// PlatformInfoPanelDest.
    /// </summary>
    public float PlatformInfoPanelSpeed = 0f;
    public float PlatformInfoPanelAcc = 0f;
    /// <summary>
    /// Anchored positions the platform info panel slides between; only y is animated, x stays at
    /// the start value until the final step places the panel exactly at the destination.
    /// </summary>
    public Vector2 PlatformInfoPanelStart = Vector2.zero;
    public Vector2 PlatformInfoPanelDest = Vector2.zero;
    /// <summary>
    /// Region keys in display order; the key at index i is laid out at CalculateEntryPosition(i,
    /// 0), and null means LoadEntries builds nothing.
    /// </summary>
    public string[] RegionSequence = null;

    /// <summary>
    /// Child references looked up by path in Awake; any of them stays null when the hierarchy lacks
    /// that child, so every use below checks for null.
    /// </summary>
    private GameObject _background = null;

    private Image _imgRegionTitle = null;
    private Button _btnCloseWindow = null;
	
    private GameObject _platformInfoPanel = null;
    private RectTransform _rttrPlatformInfoPanel = null;
    private Button _btnActivatePlatform = null;
    private TextMeshProUGUI _txtSelectedPlatformName = null;
    private TextMeshProUGUI _txtSelectedPlatformStarCount = null;
    private TextMeshProUGUI _txtSelectedPlatformLikeCount = null;
    private TextMeshProUGUI _txtSelectedPlatformViewerCount = null;
    private TextMeshProUGUI _txtPlatformActivationButton = null;
	private GameObject _regionInfoPanel = null;

    private GameObject _regionUnlockConditionPanel = null;
    private GameObject _regionUnlockRewardPanel = null;

    private Button _btnTabRegionUnlockCondition = null;
    private Button _btnTabRegionUnlockReward = null;

    /// <summary>
    /// Texts for the three sequence-set rewards under Rewards 2, cleared when the region data names
    /// none.
    /// </summary>
    private TextMeshProUGUI _txtRewardSEQSet1 = null;
    private TextMeshProUGUI _txtRewardSEQSet2 = null;
    private TextMeshProUGUI _txtRewardSEQSet3 = null;

    /// <summary>
    /// These structs are held in fields, so InitializeRegionInfoPanel assigns their members in
    /// place rather than on copies.
    /// </summary>
    private WallInfoUnlockConditionGUI _unlockCondition1;
    private WallInfoUnlockConditionGUI _unlockCondition2;
    private WallInfoUnlockConditionGUI _unlockCondition3;
    /// <summary>
    /// Reward slot views in hierarchy order; only slots that exist are added, so indices 0 to 2
    /// line up with rewards 1 to 3 only when all three slots are present.
    /// </summary>
    private List<WallInfoRewardGUI> _wiRewards = null;
	
    /// <summary>
    /// Set once LoadEntries has built the region entries; ShowPanel uses it to choose between a
    /// full load and a jump to the current region.
    /// </summary>
    private bool _loadedRegion = false; 
    /// <summary>
    /// Key last passed through ProcessPlatformSelection; it suppresses repeat selections of the
    /// same platform and is the key sent on activation, so clearing it forces the next selection to
    /// run in full.
    /// </summary>
    private string _selectedPlatformKey = string.Empty;

    // dragging
    private bool _changedRegionOnDragging = false;
    /// <summary>
    /// _changedRegionOnDragging records that a drag switched region, so Update picks a default
    /// platform once the snap settles; _draggingStartPosition is the content position at drag
    /// start, against which drag distance is measured.
    /// </summary>
    private Vector2 _draggingStartPosition = Vector2.zero;

    protected override void Awake()
    {
        base.Awake();

		Transform tr;

        // Children are found by path relative to this object; a missing child simply leaves its
        // field null.
        tr = transform.Find("Background");
        if (tr != null) _background = tr.gameObject;
		
		tr = transform.Find("Close Button");
		if (tr != null) _btnCloseWindow = tr.GetComponent<Button>();

        tr = transform.Find("Selection/Region Title");
        if (tr != null) _imgRegionTitle = tr.GetComponent<Image>();


        // - Platform Info Panel
        InitializePlatformInfoPanel();
        // - Region Unlock 
        InitializeRegionInfoPanel();

        // No entries are built and no drag-driven region change is pending yet; the first
        // ShowPanel call triggers loading.
        _loadedRegion = false;

        _changedRegionOnDragging = false;
    }

	// Use this for initialization
	void Start () 
    {
        // Each listener routes to the matching OnEvent overload below; the window event is what
        // clears selection state between visits.
        EventManager.Instance.AddListener<EvntInputSelectPlatform>(OnEvent);
        EventManager.Instance.AddListener<EvntInputSelectRegionInfo>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbyRegionActivationResult>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbyPlatformSelectionWindow>(OnEvent);
	}

    protected override void Update()
    {
        // Nothing animates once the content has settled or while a drag is in progress.
        if (_snap)
            return;

        if (_dragging)
            return;

        if (_rttrContents == null)
            return;

        if (_sr == null)
            return;

        Vector2 ap = _rttrContents.anchoredPosition;
        Vector2 dp = _snapPosition;

        // Within 3 units on both axes the content is placed exactly on the target and the
        // animation ends; _sr is switched back on here after OnStopDragging turned it off.
        if (Mathf.Abs(ap.x - dp.x) < 3f && Mathf.Abs(ap.y - dp.y) < 3f)
        {
            _rttrContents.anchoredPosition = _snapPosition;
            _snap = true;
            _sr.enabled = true;
            // Only a region change made by dragging needs the platform and title refresh here;
            // other selection paths refresh these themselves.
            if (_changedRegionOnDragging)
            {
                _changedRegionOnDragging = false;

                ProcessDefaultPlatformSelection();
                // reset title
                UpdateRegionTitle();
            }
            return;
        }

        // Moves a fraction of the remaining gap each frame: with x at 100, target 0 and a 0.02 s
        // frame, t is 0.14 and x becomes 86. An axis the scroller does not allow jumps straight to
        // the target, because dp already holds it.
        if (_sr.horizontal)
            dp.x = Mathf.Lerp(ap.x, dp.x, Time.deltaTime * 7f);
        if (_sr.vertical)
            dp.y = Mathf.Lerp(ap.y, dp.y, Time.deltaTime * 7f);

        _rttrContents.anchoredPosition = dp;
    }

    protected override void LoadEntries()
    {
        // Without a sequence no entries are built and _loadedRegion stays false, so each ShowPanel
        // call tries the load again.
        if (RegionSequence == null)
            return;

        for (int i = 0; i < RegionSequence.Length; ++i)
        {
            string region_key = RegionSequence[i];

            // Regions with no data or no pooled object are skipped; positions still use the
            // sequence index i, so a skipped region leaves an empty slot while _entries stays
            // contiguous.
            GDERegionData region_data = CoreManager.Instance.GetRegionData(region_key);
            if (region_data == null) 
                continue;
               
            // Entry objects come from the object pool by the region's prefab id, and OnUsed is
            // handed the content transform.
            GameObject go_entry = ObjectPoolManager.Instance.GetGameObject(region_data.prefab_id);
			if (go_entry == null)
                continue;
            
            RectTransform rttr = go_entry.transform as RectTransform;

            PlatformRegion pr = go_entry.GetComponent<PlatformRegion>();
            if (pr != null)
            {
                pr.RegionKey = region_data.Key;
                pr.OnUsed(_rttrContents);
            }

            if (rttr != null)
			{
                rttr.anchoredPosition = CalculateEntryPosition(i, 0);
                // Scale is forced to one whatever state the pooled object arrives in.
                rttr.localScale = Vector3.one;
			}

            if (_entries != null)
                _entries.Add(go_entry);
        }

        // Index of the player's current region, or -1 when no built entry has that key.
        _initialEntryIndex = GetEntryIndexFromKey(CoreManager.Instance.CurrentRegionKey);

        _loadedRegion = true;
    }

    protected override IEnumerator LoadEntriesProcess()
    {
        // The base loading sequence runs to completion first, so entries exist before the title
        // and default platform are derived from the current entry.
        yield return StartCoroutine(base.LoadEntriesProcess());
        
        // reset title
        UpdateRegionTitle();

        ProcessDefaultPlatformSelection();
    }

    public override void OnStartDragging()
    {
        if (_rttrContents != null)
        {
            // The start position is taken from the content, not the pointer, so OnDragging
            // measures how far the content itself has moved.
            _draggingStartPosition = _rttrContents.anchoredPosition;

            _dragging = true;
            // Clearing _snap lets Update animate again once the drag ends.
            _snap = false;
        }
    }

    public override void OnDragging(Vector2 position)
    {
        if (!_dragging)
            return;

        if (_rttrContents == null)
            return;

        // A positive distance means the content moved right, which brings up the previous entry,
        // so the index goes down; a negative one goes up. At index 2 with a +30 move and a
        // threshold of 20, entry 1 is chosen.
        float drag_distance = _rttrContents.anchoredPosition.x - _draggingStartPosition.x;

        if (Mathf.Abs(drag_distance) > RegionChangeThreshold)
        {
            int entry_index = (drag_distance > 0f) ? _currentEntryIndex - 1 : _currentEntryIndex + 1;

            // At either end of the list nothing changes and the drag simply continues.
            if (entry_index >= 0 && entry_index < _entries.Count)
            {
                _changedRegionOnDragging = true;

                // Both panels close at once; ProcessDefaultPlatformSelection brings the platform
                // panel back when Update finishes the snap.
                HideRegionInfoPanel();
                HidePlatformInfoPanel();

                // The drag ends before SelectEntry, so _dragging is false and _sr is off, which
                // leaves content movement to Update's easing toward the new snap position.
                OnStopDragging();

                SelectEntry(entry_index);
            }
        }
    }

    public override void OnStopDragging()
    {
        _dragging = false;

        // Turning _sr off keeps the scroller from moving the content while Update eases it; Update
        // turns it back on when the snap completes.
        if (_sr != null)
            _sr.enabled = false;
    }

    protected override Vector2 CalculateSnapPosition(Vector2 ap)
    {
        return base.CalculateSnapPosition(ap) + SnapOffset;
    }

    public void ActivateCurrentPlatform()
    {
        // The button is disabled and relabelled before the event is sent, so it shows as selected
        // right away; UpdatePlatformInfoPanel gives the current platform the same state.
        if (_btnActivatePlatform != null)
            _btnActivatePlatform.interactable = false;

        if (_txtPlatformActivationButton != null)
            _txtPlatformActivationButton.SetText(ScriptLocalization.Get("Common/selected"));

        SendPlatformActivationEvent();
    }

    public void OnClickCloseRegionEnterPanel()
    {
        HideRegionInfoPanel();
    }

    public void ShowPanel()
    {
        // On the first opening both panels are hidden and every coroutine on this component,
        // including a running panel slide, is stopped before loading; later openings skip loading
        // and jump to the current region.
        if (!_loadedRegion)
        {
            HidePlatformInfoPanel();
            HideRegionInfoPanel();

            StopAllCoroutines();
            StartCoroutine(LoadEntriesProcess());
            return;
        }

        ProcessDefaultRegionSelection();
    }

    private void ProcessDefaultRegionSelection()
    {
        // Shows the player's current region with no animation: the content is set directly to that
        // entry's snap position, and _snap is set so Update leaves it there.
        string region_key = CoreManager.Instance.CurrentRegionKey;

        int index = GetEntryIndexFromKey(region_key);

        GameObject go_entry = GetEntry(index);
        // When the current region has no entry the index is -1, and processing stops if GetEntry
        // yields no object.
        if (go_entry == null)
            return;

        RectTransform rttr = go_entry.transform as RectTransform;

        PlatformRegion pr = go_entry.GetComponent<PlatformRegion>();
        if (pr == null)
            return;

		// Index state is set directly here rather than through SelectEntry.
		_prevEntryIndex = -1;
        _currentEntryIndex = index;

        _snap = true;
        _rttrContents.anchoredPosition = CalculateSnapPosition(rttr.anchoredPosition);

        pr.OnSelected();
        // reset title
        UpdateRegionTitle();

        ProcessDefaultPlatformSelection();
    }

    private void ProcessDefaultPlatformSelection()
    {
        // Both a known current platform and a current region entry are required.
        string platform_key = CoreManager.Instance.CurrentPlatformKey;
		string region_key = GetCurrentRegionKey();
        if (string.IsNullOrEmpty(platform_key) || string.IsNullOrEmpty(region_key))
            return;

        RegionInfo region_info;
        if (!CoreManager.Instance.GetRegionInfo(region_key, out region_info))
            return;

        // A locked region shows no platform panel and keeps the previous _selectedPlatformKey.
        if (region_info.Unlocked == false)
            return;

        GDERegionData region_data = CoreManager.Instance.GetRegionData(region_key);
        if (region_data == null)
            return;

        // Cleared so ProcessPlatformSelection runs in full even when the chosen platform equals
        // the last one, restarting the slide and resending the selection event.
        _selectedPlatformKey = string.Empty;
        // The player's current platform is kept if it is one of this region's five platform ids;
        // otherwise the region's first platform is shown, as after dragging into another region.
        if (region_data.platform_id_1.Equals(platform_key) || region_data.platform_id_2.Equals(platform_key) || region_data.platform_id_3.Equals(platform_key) || region_data.platform_id_4.Equals(platform_key) || region_data.platform_id_5.Equals(platform_key))
        {
            ProcessPlatformSelection(platform_key);
        }
		else
		{
			ProcessPlatformSelection(region_data.platform_id_1);
		}
    }

    private void ProcessPlatformSelection(string platform_key)
    {
        if (string.IsNullOrEmpty(platform_key))
            return;

        // Repeat selections of the same key are ignored, so the panel does not restart its slide.
        if (platform_key.Equals(_selectedPlatformKey))
            return;

        _selectedPlatformKey = platform_key;

        // Stopped and started by name, because StopCoroutine with a string only stops coroutines
        // started with that string; the slide therefore restarts from PlatformInfoPanelStart on
        // each new selection.
        StopCoroutine("SlidePlatformInfoPanelProcess");
        StartCoroutine("SlidePlatformInfoPanelProcess");

        UpdatePlatformInfoPanel(platform_key);

        SendPlatformSelectionEvent(platform_key);
    }

    private void UpdateRegionTitle()
    {
        GameObject current_entry = GetCurrentEntry();
        if (current_entry == null)
            return;

        PlatformRegion pr = current_entry.GetComponent<PlatformRegion>();
        if (pr == null)
            return;

        if (_imgRegionTitle != null)
        {
            _imgRegionTitle.sprite = pr.TitleSprite;
        }
    }

    private void InitializePlatformInfoPanel()
    {
        var tr = transform.Find("Selection/Platform Info Panel");
        if (tr == null) return;

        _platformInfoPanel = tr.gameObject;

        _rttrPlatformInfoPanel = tr as RectTransform;

        var tr2 = tr.Find("Button");
        if (tr2 != null) _btnActivatePlatform = tr2.GetComponent<Button>();

        var tr3 = tr.Find("Button/Text");
        if (tr3 != null) _txtPlatformActivationButton = tr3.GetComponent<TextMeshProUGUI>();

        tr2 = tr.Find("Name");
        if (tr2 != null) _txtSelectedPlatformName = tr2.GetComponent<TextMeshProUGUI>();

        tr2 = tr.Find("Star/Count");
        if (tr2 != null) _txtSelectedPlatformStarCount = tr2.GetComponent<TextMeshProUGUI>();

        tr2 = tr.Find("Like/Count");
        if (tr2 != null) _txtSelectedPlatformLikeCount = tr2.GetComponent<TextMeshProUGUI>();

        tr2 = tr.Find("Viewer/Count");
        if (tr2 != null) _txtSelectedPlatformViewerCount = tr2.GetComponent<TextMeshProUGUI>();
    }

    private void HidePlatformInfoPanel()
    {
        if (_platformInfoPanel != null)
            _platformInfoPanel.SetActive(false);
    }

    private void UpdatePlatformInfoPanel(string platform_key)
    {
        if (string.IsNullOrEmpty(platform_key))
            return;

        PlatformInfo platform_info;
        if (!CoreManager.Instance.GetPlatformInfo(platform_key, out platform_info))
            return;

        GDEPlatformData platform_data = CoreManager.Instance.GetPlatformData(platform_key);
        if (platform_data == null)
            return;

        var current_platform_key = CoreManager.Instance.CurrentPlatformKey;
        // The activate button works only for an unlocked platform that is not already the current
        // one.
        var available = platform_info.Unlocked && !platform_key.Equals(current_platform_key);

        if (_btnActivatePlatform != null)
            _btnActivatePlatform.interactable = available;
        
        if (_txtPlatformActivationButton != null)
        {
            // The label has three states: locked, already current, or selectable.
            if (platform_info.Unlocked == false)
                _txtPlatformActivationButton.SetText(ScriptLocalization.Get("Common/no_select"));
            else
            {
                if (platform_key.Equals(current_platform_key))
                     _txtPlatformActivationButton.SetText(ScriptLocalization.Get("Common/selected"));
                else _txtPlatformActivationButton.SetText(ScriptLocalization.Get("Common/select"));
            }
        }

        if (_txtSelectedPlatformName != null)
            _txtSelectedPlatformName.SetText(platform_data.name);

        // Counts use the N0 format, which gives group separators and no decimals under the current
        // culture, e.g. 12345 as 12,345 in English.
        if (_txtSelectedPlatformStarCount != null)
            _txtSelectedPlatformStarCount.SetText(platform_info.TotalStarCount.ToString("N0"));

        if (_txtSelectedPlatformLikeCount != null)
            _txtSelectedPlatformLikeCount.SetText(platform_info.TotalLikeCount.ToString("N0"));

        if (_txtSelectedPlatformViewerCount != null)
            _txtSelectedPlatformViewerCount.SetText(platform_info.TotalViewer.ToString("N0"));
    }

    IEnumerator SlidePlatformInfoPanelProcess()
    {
        // Shows the panel at the start position, then each frame moves y toward dest by a speed
        // that grows with the acceleration; with speed 500, acceleration 0 and 0.02 s frames it
        // moves 10 units a frame.
        if (_platformInfoPanel == null)
            yield break;

        if (_rttrPlatformInfoPanel == null)
            yield break;

        Vector2 start = PlatformInfoPanelStart;
        Vector2 dest = PlatformInfoPanelDest;

        float acceleration = 0f;

        Vector2 position = start;

        _platformInfoPanel.SetActive(true);
        _rttrPlatformInfoPanel.anchoredPosition = position;

        while (Mathf.Abs(dest.y - position.y) > 0.1f)
        {
            acceleration += PlatformInfoPanelAcc * Time.deltaTime;

            float amount = (PlatformInfoPanelSpeed + acceleration) * Time.deltaTime;
            // When dest.y is above start.y, the clamp stops an overshoot at dest.y, which ends the
            // loop, since it runs until y is within 0.1 of dest.
            position.y = Mathf.Clamp((position.y + amount), start.y, dest.y);

            _rttrPlatformInfoPanel.anchoredPosition = position;

            yield return null;
        }

        // This final placement also applies dest.x.
        _rttrPlatformInfoPanel.anchoredPosition = dest;
    }

    private void InitializeRegionInfoPanel()
    {
        Transform tr;
        tr = transform.Find("Region Info Panel");
        if (tr == null) return;

        _regionInfoPanel = tr.gameObject;

        // The tab buttons switch the panel between the condition view (1) and the reward view (2).
        tr = transform.Find("Region Info Panel/Tabs/Condition");
        if (tr != null)
        {
            _btnTabRegionUnlockCondition = tr.GetComponent<Button>();
            if (_btnTabRegionUnlockCondition != null)
            {
                _btnTabRegionUnlockCondition.onClick.AddListener(() => 
                {
                    ToggleRegionInfoPanel(1);
                });
            }
        }

        tr = transform.Find("Region Info Panel/Tabs/Reward");
        if (tr != null)
        {
            _btnTabRegionUnlockReward = tr.GetComponent<Button>();
            if (_btnTabRegionUnlockReward != null)
            {
                _btnTabRegionUnlockReward.onClick.AddListener(() => 
                {
                    ToggleRegionInfoPanel(2);
                });
            }
        }

        // 해금 조건
        _unlockCondition1 = new WallInfoUnlockConditionGUI();
        // Each condition view is filled from a numbered child of Unlock Condition that holds
        // Title, Count and Check/Check parts.
        _unlockCondition2 = new WallInfoUnlockConditionGUI();
        _unlockCondition3 = new WallInfoUnlockConditionGUI();

        tr = transform.Find("Region Info Panel/Unlock Condition");
        if (tr != null) 
            _regionUnlockConditionPanel = tr.gameObject;

        tr = transform.Find("Region Info Panel/Unlock Condition/1");
        if (tr != null)
        {
            _unlockCondition1.Slot = tr.gameObject;

            var t = tr.Find("Title");
            if (t != null) _unlockCondition1.TxtTitle = t.GetComponent<TextMeshProUGUI>();

            t = tr.Find("Count");
            if (t != null) _unlockCondition1.TxtCount = t.GetComponent<TextMeshProUGUI>();

            t = tr.Find("Check/Check");
            if (t != null) _unlockCondition1.CheckMark = t.gameObject;
        }

        tr = transform.Find("Region Info Panel/Unlock Condition/2");
        if (tr != null)
        {
            _unlockCondition2.Slot = tr.gameObject;

            var t = tr.Find("Title");
            if (t != null) _unlockCondition2.TxtTitle = t.GetComponent<TextMeshProUGUI>();

            t = tr.Find("Count");
            if (t != null) _unlockCondition2.TxtCount = t.GetComponent<TextMeshProUGUI>();

            t = tr.Find("Check/Check");
            if (t != null) _unlockCondition2.CheckMark = t.gameObject;
        }

        tr = transform.Find("Region Info Panel/Unlock Condition/3");
        if (tr != null)
        {
            _unlockCondition3.Slot = tr.gameObject;

            var t = tr.Find("Title");
            if (t != null) _unlockCondition3.TxtTitle = t.GetComponent<TextMeshProUGUI>();

            t = tr.Find("Count");
            if (t != null) _unlockCondition3.TxtCount = t.GetComponent<TextMeshProUGUI>();

            t = tr.Find("Check/Check");
            if (t != null) _unlockCondition3.CheckMark = t.gameObject;
        }

        // 해금 보상
        _wiRewards = new List<WallInfoRewardGUI>(4);

        // Each reward slot found under Rewards 1 is built fully in a local struct before Add,
        // since the list stores a copy and later changes to the local would not reach it.
        tr = transform.Find("Region Info Panel/Rewards");
        if (tr != null)
            _regionUnlockRewardPanel = tr.gameObject;
        
        tr = transform.Find("Region Info Panel/Rewards/Rewards 1/1");
        if (tr != null)
        {
            WallInfoRewardGUI item = new WallInfoRewardGUI();
            {
                var t = tr.Find("Icon");
                if (t != null)
                {
                    item.Icon = t.gameObject;
                    item.ImgIcon = t.GetComponent<Image>();
                }

                t = tr.Find("Count");
                if (t != null)
                {
                    item.Count = t.gameObject;
                    item.TxtCount = t.GetComponent<TextMeshProUGUI>();
                }
            }

            _wiRewards.Add(item);
        }

        tr = transform.Find("Region Info Panel/Rewards/Rewards 1/2");
        if (tr != null)
        {
            WallInfoRewardGUI item = new WallInfoRewardGUI();
            {
                var t = tr.Find("Icon");
                if (t != null)
                {
                    item.Icon = t.gameObject;
                    item.ImgIcon = t.GetComponent<Image>();
                }

                t = tr.Find("Count");
                if (t != null)
                {
                    item.Count = t.gameObject;
                    item.TxtCount = t.GetComponent<TextMeshProUGUI>();
                }
            }

            _wiRewards.Add(item);
        }

        tr = transform.Find("Region Info Panel/Rewards/Rewards 1/3");
        if (tr != null)
        {
            WallInfoRewardGUI item = new WallInfoRewardGUI();
            {
                var t = tr.Find("Icon");
                if (t != null)
                {
                    item.Icon = t.gameObject;
                    item.ImgIcon = t.GetComponent<Image>();
                }

                t = tr.Find("Count");
                if (t != null)
                {
                    item.Count = t.gameObject;
                    item.TxtCount = t.GetComponent<TextMeshProUGUI>();
                }
            }

            _wiRewards.Add(item);
        }
        
        tr = transform.Find("Region Info Panel/Rewards/Rewards 2/1");
        if (tr != null) _txtRewardSEQSet1 = tr.GetComponent<TextMeshProUGUI>();
        
        tr = transform.Find("Region Info Panel/Rewards/Rewards 2/2");
        if (tr != null) _txtRewardSEQSet2 = tr.GetComponent<TextMeshProUGUI>();
        
        tr = transform.Find("Region Info Panel/Rewards/Rewards 2/3");
        if (tr != null) _txtRewardSEQSet3 = tr.GetComponent<TextMeshProUGUI>();
    }

    private void ProcessRegionInfoPanel(string region_key)
	{
        // Opening the region panel disables the window's close button and shows the background,
        // and HideRegionInfoPanel reverses both; the panel always opens on the condition tab.
        if (_btnCloseWindow != null)
            _btnCloseWindow.interactable = false;

		if (_regionInfoPanel != null)
			_regionInfoPanel.SetActive(true);

        if (_background != null)
            _background.SetActive(true);

        ToggleRegionInfoPanel(1);

        UpdateRegionInfoPanel(region_key);
    }

	private void HideRegionInfoPanel()
	{
        if (_btnCloseWindow != null)
            _btnCloseWindow.interactable = true;

		if (_regionInfoPanel != null)
			_regionInfoPanel.SetActive(false);

        if (_background != null)
            _background.SetActive(false);
	}

    private void ToggleRegionInfoPanel(int tab_index)
    {
        // The chosen tab's button is made non-interactable and the other one is enabled again;
        // values other than 1 and 2 change nothing.
        switch (tab_index)
        {
            case 1:
                if (_regionUnlockRewardPanel != null)
                    _regionUnlockRewardPanel.SetActive(false);
                
                if (_btnTabRegionUnlockCondition != null)
                    _btnTabRegionUnlockCondition.interactable = false;
                
                if (_regionUnlockConditionPanel != null)
                    _regionUnlockConditionPanel.SetActive(true);
                
                if (_btnTabRegionUnlockReward != null)
                    _btnTabRegionUnlockReward.interactable = true;
                break;
                
            case 2:
                if (_regionUnlockConditionPanel != null)
                    _regionUnlockConditionPanel.SetActive(false);
                
                if (_btnTabRegionUnlockReward != null)
                    _btnTabRegionUnlockReward.interactable = false;
                
                if (_regionUnlockRewardPanel != null)
                    _regionUnlockRewardPanel.SetActive(true);
                
                if (_btnTabRegionUnlockCondition != null)
                    _btnTabRegionUnlockCondition.interactable = true;
                break;
        }
    }

    private void UpdateRegionInfoPanel(string region_key)
    {
        if (string.IsNullOrEmpty(region_key))
            return;

        // One shared StringBuilder from ResourceManager serves every string here and in
        // AssembleWallInfoUnlockConditionTitle, so each use resets Length to 0 first and is turned
        // into a string before the next reset.
        var sb = ResourceManager.Instance.StringBuilder;
        if (sb == null)
            return;
        
        var region_data = CoreManager.Instance.GetRegionData(region_key);
        if (region_data == null)
            return;

        // Both the static region data and the player's region state are required; if either is
        // missing the panel keeps its previous contents.
        RegionInfo region_info;
        if (!CoreManager.Instance.GetRegionInfo(region_key, out region_info))
            return;

        // 해금 조건
        if (region_data.unlock_condition1 > 0)
        {
            // A condition is shown only when its category is positive, otherwise its slot is
            // hidden. Count text: an achieved condition shows target/target; otherwise progress is
            // computed, capped at the target and highlighted only when positive. With target 10,
            // progress 4 gives 4/10, 15 gives 10/10, and 0 or less gives plain 0/10.
            int category = region_data.unlock_condition1;
            int int_1 = region_data.unlock_condition1_int_1;
            string string_1 = region_data.unlock_condition1_string_1;

            string title = AssembleWallInfoUnlockConditionTitle(category, int_1, string_1);

            string strCount = string.Empty;
            if (region_info.AchieveCondition1)
            {
                sb.Length = 0;
                sb.AppendFormat("<#fe5e01>{0:N0}</color>/{1:N0}", int_1, int_1);

                strCount = sb.ToString();
            }
            else
            {
                // error check
                var current_progress = GameLogicUtility.CalculateRegionUnlockConditionCount(category, int_1, string_1);

                sb.Length = 0;
                if (current_progress >= int_1)
                {
                    sb.AppendFormat("<#fe5e01>{0:N0}</color>/{1:N0}", int_1, int_1);
                }
                else
                {
                    if (current_progress > 0)
                         sb.AppendFormat("<#fe5e01>{0:N0}</color>/{1:N0}", current_progress, int_1);
                    else sb.AppendFormat("0/{1:N0}", current_progress, int_1);
                }

                strCount = sb.ToString();
            }

            if (_unlockCondition1.Slot != null)
                _unlockCondition1.Slot.SetActive(true);

            if (_unlockCondition1.TxtTitle != null)
                _unlockCondition1.TxtTitle.SetText(title);

            if (_unlockCondition1.TxtCount != null)
                _unlockCondition1.TxtCount.SetText(strCount);

            // The check mark follows only the stored AchieveCondition flag, so computed progress
            // at or above the target can show a full count with no check mark.
            if (_unlockCondition1.CheckMark != null)
                _unlockCondition1.CheckMark.SetActive(region_info.AchieveCondition1);
        }
        else
        {
            if (_unlockCondition1.Slot != null)
                _unlockCondition1.Slot.SetActive(false);
        }

        if (region_data.unlock_condition2 > 0)
        {
            // Condition 2 uses the same layout and count rules as condition 1, with its own data
            // fields and flag.
            int category = region_data.unlock_condition2;
            int int_1 = region_data.unlock_condition2_int_1;
            string string_1 = region_data.unlock_condition2_string_1;

            string title = AssembleWallInfoUnlockConditionTitle(category, int_1, string_1);
            
            string strCount = string.Empty;
            if (region_info.AchieveCondition2)
            {
                sb.Length = 0;
                sb.AppendFormat("<#fe5e01>{0:N0}</color>/{1:N0}", int_1, int_1);

                strCount = sb.ToString();
            }
            else
            {
                // error check
                var current_progress = GameLogicUtility.CalculateRegionUnlockConditionCount(category, int_1, string_1);

                sb.Length = 0;
                if (current_progress >= int_1)
                {
                    sb.AppendFormat("<#fe5e01>{0:N0}</color>/{1:N0}", int_1, int_1);
                }
                else
                {
                    if (current_progress > 0)
                        sb.AppendFormat("<#fe5e01>{0:N0}</color>/{1:N0}", current_progress, int_1);
                    else sb.AppendFormat("0/{1:N0}", current_progress, int_1);
                }
                
                strCount = sb.ToString();
            }
            
            if (_unlockCondition2.Slot != null)
                _unlockCondition2.Slot.SetActive(true);
            
            if (_unlockCondition2.TxtTitle != null)
                _unlockCondition2.TxtTitle.SetText(title);
            
            if (_unlockCondition2.TxtCount != null)
                _unlockCondition2.TxtCount.SetText(strCount);
            
            if (_unlockCondition2.CheckMark != null)
                _unlockCondition2.CheckMark.SetActive(region_info.AchieveCondition2);
        }
        else
        {
            if (_unlockCondition2.Slot != null)
                _unlockCondition2.Slot.SetActive(false);
        }

        if (region_data.unlock_condition3 > 0)
        {
            // Condition 3 uses the same rules again, with its own data fields and flag.
            int category = region_data.unlock_condition3;
            int int_1 = region_data.unlock_condition3_int_1;
            string string_1 = region_data.unlock_condition3_string_1;

            string title = AssembleWallInfoUnlockConditionTitle(category, int_1, string_1);
            
            string strCount = string.Empty;
            if (region_info.AchieveCondition3)
            {
                sb.Length = 0;
                sb.AppendFormat("<#fe5e01>{0:N0}</color>/{1:N0}", int_1, int_1);

                strCount = sb.ToString();
            }
            else
            {
                // error check
                var current_progress = GameLogicUtility.CalculateRegionUnlockConditionCount(category, int_1, string_1);

                sb.Length = 0;
                if (current_progress >= int_1)
                {
                    sb.AppendFormat("<#fe5e01>{0:N0}</color>/{1:N0}", int_1, int_1);
                }
                else
                {
                    if (current_progress > 0)
                        sb.AppendFormat("<#fe5e01>{0:N0}</color>/{1:N0}", current_progress, int_1);
                    else sb.AppendFormat("0/{1:N0}", current_progress, int_1);
                }
                
                strCount = sb.ToString();
            }
            
            if (_unlockCondition3.Slot != null)
                _unlockCondition3.Slot.SetActive(true);
            
            if (_unlockCondition3.TxtTitle != null)
                _unlockCondition3.TxtTitle.SetText(title);
            
            if (_unlockCondition3.TxtCount != null)
                _unlockCondition3.TxtCount.SetText(strCount);
            
            if (_unlockCondition3.CheckMark != null)
                _unlockCondition3.CheckMark.SetActive(region_info.AchieveCondition3);
        }
        else
        {
            if (_unlockCondition3.Slot != null)
                _unlockCondition3.Slot.SetActive(false);
        }

        // 해금 보상
        UpdateWallInfoReward(0, region_data.reward_1_category, region_data.reward_1_int, region_data.reward_1_string);
        // Rewards 1 to 3 go to view slots 0 to 2; UpdateWallInfoReward skips any slot index the
        // list does not have.
        UpdateWallInfoReward(1, region_data.reward_2_category, region_data.reward_2_int, region_data.reward_2_string);
        UpdateWallInfoReward(2, region_data.reward_3_category, region_data.reward_3_int, region_data.reward_3_string);

        // SEQ Set
        if (_txtRewardSEQSet1 != null)
        {
            // An empty value or the literal none clears the text; otherwise GameLogicUtility
            // builds the sequence-set reward text. Sets 2 and 3 below follow the same rule.
            string seq_set_text = string.Empty;
            if (!string.IsNullOrEmpty(region_data.seq_unlock_1) && !region_data.seq_unlock_1.Equals("none"))
            {
                seq_set_text = GameLogicUtility.AssembleSEQSetRewardString(region_data.seq_unlock_1);
            }

            _txtRewardSEQSet1.SetText(seq_set_text);
        }
        
        if (_txtRewardSEQSet2 != null)
        {
            string seq_set_text = string.Empty;
            if (!string.IsNullOrEmpty(region_data.seq_unlock_2) && !region_data.seq_unlock_2.Equals("none"))
            {
                seq_set_text = GameLogicUtility.AssembleSEQSetRewardString(region_data.seq_unlock_2);
            }
            
            _txtRewardSEQSet2.SetText(seq_set_text);
        }
        
        if (_txtRewardSEQSet3 != null)
        {
            string seq_set_text = string.Empty;
            if (!string.IsNullOrEmpty(region_data.seq_unlock_3) && !region_data.seq_unlock_3.Equals("none"))
            {
                seq_set_text = GameLogicUtility.AssembleSEQSetRewardString(region_data.seq_unlock_3);
            }
            
            _txtRewardSEQSet3.SetText(seq_set_text);
        }
    }

    private void UpdateWallInfoReward(int slot_index, int category, int int_1, string string_1)
    {
        // Returns early when the list is absent or the slot index lies beyond the views actually
        // found.
        if (_wiRewards == null)
            return;

        if (_wiRewards.Count <= 0)
            return;

        if (_wiRewards.Count <= slot_index)
            return;

        var wi_reward = _wiRewards[slot_index];
        // A positive category shows icon and count, with the sprite looked up by category and
        // string id and the count text set to the reward's name, which is also given int_1; zero
        // or a negative category hides both parts.
        if (category > 0)
        {
            if (wi_reward.Count != null)
                wi_reward.Count.SetActive(true);

            if (wi_reward.Icon != null)
                wi_reward.Icon.SetActive(true);

            if (wi_reward.ImgIcon != null)
            {
                wi_reward.ImgIcon.sprite = GameLogicUtility.GetRewardItemIcon(category, string_1);
            }

            if (wi_reward.TxtCount != null)
            {
                wi_reward.TxtCount.SetText(GameLogicUtility.GetRewardItemName(category, int_1, string_1));
            }
        }
        else
        {
            if (wi_reward.Count != null)
                wi_reward.Count.SetActive(false);

            if (wi_reward.Icon != null)
                wi_reward.Icon.SetActive(false);
        }
    }

    private string AssembleWallInfoUnlockConditionTitle(int category, int int_1, string string_1)
    {
        // Error results are plain strings returned in place of a title, so they appear as-is in
        // the UI.
        if (category <= 0)
            return "err_region_unlock_condition_neg_category";

        var sb = ResourceManager.Instance.StringBuilder;
        if (sb == null)
            return "err_region_unlock_condition_no_sb";

        string key;

        sb.Length = 0;
        // The localization key is built from the category number, e.g. category 3 gives
        // Lobby/plf_region_unlock_condition_3.
        sb.AppendFormat("Lobby/plf_region_unlock_condition_{0}", category);

        key = sb.ToString();

        string title = ScriptLocalization.Get(key);

        // Region categories fill {REGION} with the localized name of the region keyed by string_1;
        // platform categories fill {PLATFORM} with the platform name as stored, not localized.
        // Both fill {VALUE} with int_1 in N0 format. If the referenced data is missing, the
        // placeholders stay in the text.
        switch (category)
        {
            case (int)CommonConstants.UNLOCK_CATEGORY.SAVE_COLLECT_REGION:
            case (int)CommonConstants.UNLOCK_CATEGORY.SAVE_STAR_REGION:
            case (int)CommonConstants.UNLOCK_CATEGORY.SAVE_GET_MISSIONLESS_ALLCHIP_REGION:
            {
                var region_data = CoreManager.Instance.GetRegionData(string_1);
                if (region_data != null)
                {
                    sb.Length = 0;
                    sb.AppendFormat("<color=#3DA800FF>{0}</color>", ScriptLocalization.Get(region_data.name));

                    title = title.Replace("{REGION}", sb.ToString());

                    sb.Length = 0;
                    sb.AppendFormat("<color=#3DA800FF>{0:N0}</color>", int_1);

                    title = title.Replace("{VALUE}", sb.ToString());                       
                }
            }
            break;

            case (int)CommonConstants.UNLOCK_CATEGORY.SAVE_COLLECT_PLATFORM:
            case (int)CommonConstants.UNLOCK_CATEGORY.SAVE_STAR_PLATFORM:
            case (int)CommonConstants.UNLOCK_CATEGORY.SAVE_GET_MISSIONLESS_ALLCHIP_PLATFORM:
            {
                var platform_data = CoreManager.Instance.GetPlatformData(string_1);
                if (platform_data != null)
                {
                    sb.Length = 0;
                    sb.AppendFormat("<color=#3DA800FF>{0}</color>", platform_data.name);

                    title = title.Replace("{PLATFORM}", sb.ToString());
                    
                    sb.Length = 0;
                    sb.AppendFormat("<color=#3DA800FF>{0:N0}</color>", int_1);
                    
                    title = title.Replace("{VALUE}", sb.ToString());
                }
            }
            break;

            // Any other category returns an error string instead of the localized title.
            default: return "err_region_unlock_condition_no_category";
        }

        return title;
    }

    private int GetEntryIndexFromKey(string data_key)
    {
        // Linear search for the first entry whose PlatformRegion has the key; null entries and
        // entries without that component are skipped, and no match returns -1.
        if (_entries == null)
            return -1;

        for (int i = 0; i < _entries.Count; ++i)
        {
            GameObject entry = _entries[i];
            if (entry == null)
                continue;

            PlatformRegion pr = entry.GetComponent<PlatformRegion>();
            if (pr == null) 
                continue;

            if (pr.RegionKey.Equals(data_key))
                return i;
        }

        return -1;
    }

    private string GetCurrentRegionKey()
    {
        // Returns an empty string, not null, when there is no current entry or it lacks
        // PlatformRegion; callers test with IsNullOrEmpty.
        var current_entry = GetCurrentEntry();
        if (current_entry == null)
            return string.Empty;

        var current_pr = current_entry.GetComponent<PlatformRegion>();
        if (current_pr == null) 
            return string.Empty;

        return current_pr.RegionKey;
    }

    private void SendPlatformActivationEvent()
    {
        // The event is taken from EventManager and queued with _selectedPlatformKey, which is
        // empty before any platform is selected and after the window closes.
        var e = EventManager.Instance.GetEvent<EvntLobbyPlatformActivate>();
        if (e == null)
            return;

        e.PlatformKey = _selectedPlatformKey;
        EventManager.Instance.QueueEvent(e);
    }

    private void SendPlatformSelectionEvent(string platform_key)
    {
        var e = EventManager.Instance.GetEvent<EvntLobbyPlatformSelect>();
        if (e == null)
            return;

        e.PlatformKey = platform_key;
        EventManager.Instance.QueueEvent(e);
    }

    void OnEvent(EvntInputSelectPlatform e)
    {
        // Taps are ignored during a drag. The region is found from the platform key, and a locked
        // region ends processing; if it differs from the region on screen, its entry is selected
        // before the platform is.
        if (_dragging)
            return;

        string region_key = CoreManager.Instance.GetRegionKey(e.DataKey);
        string current_region_key = GetCurrentRegionKey();
        if (string.IsNullOrEmpty(region_key) || string.IsNullOrEmpty(current_region_key))
            return;

        RegionInfo region_info;
        if (!CoreManager.Instance.GetRegionInfo(region_key, out region_info))
            return;

        if (region_info.Unlocked == false)
            return;

        if (!region_key.Equals(current_region_key))
            SelectEntry(GetEntryIndexFromKey(region_key));
        UpdateRegionTitle();

        ProcessPlatformSelection(e.DataKey);
    }

    void OnEvent(EvntInputSelectRegionInfo e)
    {
        // Opens the modal region panel for whatever region key the event carries, without checking
        // whether that region is unlocked.
        ProcessRegionInfoPanel(e.RegionKey);
    }

    void OnEvent(EvntLobbyRegionActivationResult e)
    {
        // After a region is activated it is scrolled to, the title is refreshed, the player's
        // current platform is selected, the unlock sound plays and an activation is queued. If
        // that platform was already selected, ProcessPlatformSelection does nothing and the
        // earlier key is the one sent.
        SelectEntry(GetEntryIndexFromKey(e.RegionKey));
        UpdateRegionTitle();
        ProcessPlatformSelection(CoreManager.Instance.CurrentPlatformKey);

        MasterAudio.PlaySoundAndForget ("Platform_Unlock_NewRegion");

        SendPlatformActivationEvent();
    }

    void OnEvent(EvntLobbyPlatformSelectionWindow e)
    {
        // Closing the window clears the selected key, so the next opening runs platform selection
        // and its slide in full; it also drops any pending drag-driven refresh and deselects the
        // current entry. Opening the window changes nothing here.
        if (e.Open == false)
        {
            _selectedPlatformKey = string.Empty;

            _changedRegionOnDragging = false;

            DeselectCurrentEntry();
        }
    }

    /// <summary>
    /// View parts of one unlock-condition row; each field stays null when the matching child is
    /// missing.
    /// </summary>
    private struct WallInfoUnlockConditionGUI
    {
        public GameObject Slot;
        public GameObject CheckMark;
        public TextMeshProUGUI TxtTitle;
        public TextMeshProUGUI TxtCount;
    }

    /// <summary>
    /// View parts of one reward slot: the Icon and Count objects are shown or hidden, while ImgIcon
    /// and TxtCount receive the content.
    /// </summary>
    private struct WallInfoRewardGUI
    {
        public GameObject Icon;
        public GameObject Count;
        
        public Image ImgIcon;
        public TextMeshProUGUI TxtCount;
    }
}
