/*
 * Runs the lobby's delivery menu. A set of rewards is revealed in slots, bought with stars (or
 * opened free when CoreManager reports a free open), and one slot is then chosen by a roulette
 * that slows down until it stops. Control passes back and forth through events: this menu queues
 * EvntLobbyDeliveryPhase, box and roll-index events, and reacts to the MovingMart_Ready,
 * Roll_Ready and Restart_Ready phases of EvntBasecampDeliveryPhase by starting the unveil
 * coroutine, the roll coroutine or a fresh buy button. Reward data, prices and the chosen index
 * come from CoreManager. This class only keeps the slot widgets found once in Awake, the index of
 * the current pick and two scratch lists used by the roll. A round runs OnEnter, then unveil or
 * revisit, PickDeliveryReward, BuyDeliveryItem, the roll and finally ProceedRewardShowing,
 * repeating while rewards remain.
 */
using DarkTonic.MasterAudio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using Common;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Menu of type Delivery. Its panel is shown by OnEnter and hidden by OnExit, while the widgets
/// cached in Awake stay valid across visits.
/// </summary>
public class LobbyDelivery : LobbyMenu
{
    /// <summary>
    /// Widgets of one reward slot, gathered once by InitializeDeliveryMenus. Being a struct, every
    /// read from the list is a copy. That works because its fields are written only during setup,
    /// and all later changes go to the Unity objects the copy points at.
    /// </summary>
    private struct DeliveryUISlotInfo
    {
        public GameObject Slot;

        public GameObject PickedMark;

        public GameObject DetailedInfo;

        public RectTransform SlotRectTransform;

        public Image CategoryIcon;

        public Image BackImage;

        public Image NumberBackImage;

        public CanvasGroup SlotCanvasGroup;

        public TextMeshProUGUI NameText;

        public TextMeshProUGUI NumberText;
    }

    /// <summary>
    /// Back and number-back sprites for the three slot looks: normal while unpicked, picked for the
    /// current pick, and disabled for rewards taken in earlier rounds.
    /// </summary>
    public Sprite NormalBackSprite;
    public Sprite NormalNumberBackSprite;
    public Sprite PickedBackSprite;
    public Sprite PickedNumberBackSprite;
    public Sprite DisabledBackSprite;
    public Sprite DisabledNumberBackSprite;
    /// <summary>
    /// Category icons, chosen per reward type in UpdateDeliveryRewardInformation.
    /// </summary>
    public Sprite VehicleCategoryIcon;
    public Sprite SEQCategoryIcon;
    public Sprite StarCategoryIcon;
    public Sprite LikeCategoryIcon;
    /// <summary>
    /// Start offset for the slot entry animation. Only y is animated, and only upward, so y must be
    /// negative for the slot to reach its place; any x part is dropped by the final snap.
    /// </summary>
    public Vector2 RewardSlotEnterOffset = new Vector2(0f, -60f);
    /// <summary>
    /// Entry speed in units per second. It starts here and loses RewardSlotEnterDecceleration per
    /// second of animation, but never drops below RewardSlotEnterMinSpeed. With the defaults it is
    /// 250 after 0.5 s and 200 from 1 s on.
    /// </summary>
    public float RewardSlotEnterSpeed = 300f;
    public float RewardSlotEnterMinSpeed = 200f;
    public float RewardSlotEnterDecceleration = 100f;
    /// <summary>
    /// Alpha rises by this much per second from 0, so with the default 2 the slot would be opaque
    /// after 0.5 s; a shorter move ends with a snap to 1 instead.
    /// </summary>
    public float RewardSlotEnterAlphaSpeed = 2f;

    private GameObject _panel;
    private GameObject _detailedInformation;
    private GameObject _deliveryNumber;
    private GameObject _deliveryBuyButton;
    private GameObject _deliveryRewardProceedButton;
    private RectTransform _rttrDetailedInformation;
    private TextMeshPro _txtDeliveryResult;
    private TextMeshProUGUI _txtDeliveryPrice;
    private TextMeshProUGUI _txtDetailedAbility1;
    private TextMeshProUGUI _txtDetailedAbility2;
    /// <summary>
    /// Slots in sibling order under "Panel/Slot Information". A list index is the same as the
    /// reward index in CoreManager.DeliveryRewards.
    /// </summary>
    private List<DeliveryUISlotInfo> _deliveryUISlots;
    /// <summary>
    /// Zero-based index of the current pick, set by RollRewardsProcess from
    /// CoreManager.PickDeliveryReward. Picked and Finalize events and the picked or disabled slot
    /// looks read it.
    /// </summary>
    private int _pickedIndex;
    /// <summary>
    /// One-based slot numbers of rewards not yet picked, rebuilt on each roll; the roulette cycles
    /// through it.
    /// </summary>
    private List<int> _rollingCache;
    /// <summary>
    /// Copy of the reward list taken just before the pick call on each roll, later used for the
    /// rarity of the pick.
    /// </summary>
    private List<DeliveryRewardInfo> _rewardsCache;

    /// <summary>
    /// Lists and widget lookups are built here so they exist before Start subscribes to events and
    /// before the first OnEnter uses them.
    /// </summary>
    void Awake()
    {
        _rollingCache = new List<int>();
        _rewardsCache = new List<DeliveryRewardInfo>();
        InitializeDeliveryMenus();
    }

    // Use this for initialization
    void Start ()
    {
        // OnEvent starts coroutines on this component, so it has to be active when those phases
        // arrive.
        EventManager.Instance.AddListener<EvntBasecampDeliveryPhase>(OnEvent);
    }

    public override LobbyMenuType GetMenuType()
    {
        return LobbyMenuType.Delivery;
    }

    /// <summary>
    /// Every slot is reset to its normal look and hidden, so both the unveil animation and the
    /// revisit path start from a clean state. When the moving mart is not open, only the empty
    /// panel shows.
    /// </summary>
    public override void OnEnter()
    {
        if (_panel != null)
        {
            _panel.SetActive(true);
        }
		ResetDeliveryUISlots();
		HideDeliveryMenus();
        if (_deliveryNumber != null)
        {
            _deliveryNumber.SetActive(false);
        }
        if(CoreManager.Instance.IsOpenMovingMart)
        {            
            // On the first visit after rewards are generated, the basecamp is asked to play the
            // unveil. Later visits show the slots at once through ShowDeliveryRewardsInformations.
            if(CoreManager.Instance.UnveiledDeliveryRewards == false)
            {
                SendPhaseEvent(EvntLobbyDeliveryPhase.PhaseType.Unveil);
            }
            else
            {
                SendPhaseEvent(EvntLobbyDeliveryPhase.PhaseType.Revisit);
                ShowDeliveryRewardsInformations();
            }
        }
    }

    /// <summary>
    /// Once any reward has been picked, leaving the menu discards the whole set. Without a pick,
    /// the set is not cleared, so the next OnEnter can take the Revisit path.
    /// </summary>
    public override void OnExit()
    {
        if (CoreManager.Instance.IsPickedDeliveryReward())
        {
            CoreManager.Instance.ClearDeliveryRewards();
        }
        if (_panel != null)
        {
            _panel.SetActive(false);
        }
    }

    /// <summary>
    /// Moves the shared detail panel over the given slot and fills in up to two ability lines. An
    /// out-of-range index returns before the panel is hidden, so a panel that was already shown
    /// stays as it was. A failed lookup, or a type other than vehicle or studio equipment, leaves
    /// it hidden.
    /// </summary>
    public void ShowDetailedSlotInformation(int slot_index)
    {
        if (_deliveryUISlots == null)
            return;
        if (slot_index < 0)
            return;
        if (_deliveryUISlots.Count <= slot_index)
            return;
        HideDetailedSlotInformation();
        DeliveryRewardInfo reward_info;
        if(CoreManager.Instance.GetDeliveryRewardInfo(slot_index, out reward_info) == false)
            return;
        if (reward_info.RewardType != DeliveryRewardType.StudioEquipment &&
            reward_info.RewardType != DeliveryRewardType.Vehicle)
            return;
        DeliveryUISlotInfo slot_info = _deliveryUISlots[slot_index];
        if (_detailedInformation != null)
        {
            _detailedInformation.SetActive(true);
        }
        if (slot_info.SlotRectTransform != null && _rttrDetailedInformation != null)
        {
            // The panel takes the slot's x, converted into its parent's anchored space, but keeps
            // its own y, so it lines up with the slot.
            RectTransform slot_trs = slot_info.SlotRectTransform;
            RectTransform panel_trs = _rttrDetailedInformation;
            // The panel takes the slot's x, converted into its parent's anchored space, but
            // keeps its own y, so it lines up under the hovered slot.
            Vector2 slot_pos = MathUtility.ConvertAnchoredPosition(slot_trs, (RectTransform)panel_trs.parent);
            Vector2 panel_pos = new Vector2(slot_pos.x, panel_trs.anchoredPosition.y);
            _rttrDetailedInformation.anchoredPosition = panel_pos;
        }
        // Both lines start empty, so vehicles, which only have a first ability, show a blank
        // second line.
        string ability_1 = string.Empty;
        string ability_2 = string.Empty;
        switch (reward_info.RewardType)
        {
            case DeliveryRewardType.Vehicle:
            {
                GameDataEditor.GDEVehicleData data = new GameDataEditor.GDEVehicleData(reward_info.RewardDataKey);
                if (data != null)
                {
                    // A key of 0 or less means no ability: the first line then shows the localized
                    // "no ability" text.
                    if (data.ability_1_key > 0)
                    {
                        UserStatusType user_status_type = GameLogicUtility.ConvertToUserStatus(data.ability_1_key);
                        float user_status_value = data.ability_1_value;
                        ability_1 = GameLogicUtility.AssembleAbilityString(user_status_type, user_status_value);
                    }
                    else
                    {
                        ability_1 = ScriptLocalization.Get("Lobby/delivery_no_ability");
                    }
                }
                break;
            }
            case DeliveryRewardType.StudioEquipment:
            {
                GameDataEditor.GDEStudioEquipmentData data = new GameDataEditor.GDEStudioEquipmentData(reward_info.RewardDataKey);
                if (data != null)
                {
                    if (data.ability_1_key > 0)
                    {
                        UserStatusType user_status_type = GameLogicUtility.ConvertToUserStatus(data.ability_1_key);
                        float user_status_value = data.ability_1_value;
                        ability_1 = GameLogicUtility.AssembleAbilityString(user_status_type, user_status_value);
                    }
                    else
                    {
                        ability_1 = ScriptLocalization.Get("Lobby/delivery_no_ability");
                    }
                    // The second ability has no fallback text, so an item without one shows a
                    // blank second line.
                    if (data.ability_2_key > 0)
                    {
                        UserStatusType user_status_type = GameLogicUtility.ConvertToUserStatus(data.ability_2_key);
                        float user_status_value = data.ability_2_value;
                        ability_2 = GameLogicUtility.AssembleAbilityString(user_status_type, user_status_value);
                    }
                }
                break;
            }
        }
        if (_txtDetailedAbility1 != null)
        {
            _txtDetailedAbility1.SetText(ability_1);
        }
        if (_txtDetailedAbility2 != null)
        {
            _txtDetailedAbility2.SetText(ability_2);
        }
    }

    public void HideDetailedSlotInformation()
    {
        if (_detailedInformation != null)
        {
            _detailedInformation.SetActive(false);
        }
    }

    /// <summary>
    /// Entry point for a pick. A free open buys at once without a prompt; otherwise the player
    /// first confirms the star price.
    /// </summary>
    public void PickDeliveryReward()
    {
        // 상세 정보는 숨겨줍니다.
        HideDetailedSlotInformation();
        // 첫 구매인 경우 무료!!
        bool is_free = CoreManager.Instance.IsFreeOpenDelivery;
        if(is_free == true)
        {
            BuyDeliveryItem();
        }
        else
        {
            ShowPurchaseMessage();
        }
    }

    /// <summary>
    /// Offers a rewarded ad for a free open. Callers only show it when no free open is already
    /// granted, and it shows nothing at all when no rewarded video is ready.
    /// </summary>
    void ShowFreeAdMessage()
    {
        // 광고가 재생 되지 않는 문제
        // 재시작을 하면 그만이긴 합니다...
        if (Advertisement.IsReady("rewardedVideo") == false)
            return;
        string message = ScriptLocalization.Get("Lobby/delivery_ad_question");
        // Localized strings hold escaped backslash-n pairs, which are turned into real line breaks
        // here.
        message = message.Replace("\\n", "\n");
        UnityEngine.Events.UnityAction ok_handler = new UnityEngine.Events.UnityAction(delegate ()
        {
            // Only an ad watched to the end marks the free delivery. The buy button is then
            // refreshed so it shows the new price.
            CoreManager.Instance.ShowRewardAd(result =>
            {
                if (result != ShowResult.Finished)
                    return;
                CoreManager.Instance.MarkRequestFreeDelivery();
                ShowBuyButton();
            });
        });
        UnityEngine.Events.UnityAction cancel_handler = new UnityEngine.Events.UnityAction(delegate ()
        {
            // Nothing!!
        });
        // Cancel does nothing, so the price shown stays as it is.
        UIManager.Instance.ShowModalPanel(
            message,
            ok_handler, cancel_handler);
    }

    /// <summary>
    /// Shows a confirm dialog with the current star price, after which BuyDeliveryItem runs.
    /// </summary>
    void ShowPurchaseMessage()
    {
        int price = CoreManager.Instance.GetDeliveryRewardPrice();
        StringBuilder builder = ResourceManager.Instance.StringBuilder;
        string message = ScriptLocalization.Get("Lobby/modal_purchase_box");
        if (builder != null)
        {
            // The StringBuilder is shared through ResourceManager, so it is cleared before each
            // use.
            builder.Length = 0;
            // Formats the price as a sprite icon followed by larger coloured digits, for example
            // 500 becomes "<sprite=0><size=+3><#1fa58f>500</color></size>", and puts it in place
            // of "{VALUE}". If the shared builder is missing, the placeholder text stays in the
            // message.
            builder.AppendFormat("<sprite=0><size=+3><#1fa58f>{0}</color></size>", price );
            message = message.Replace("{VALUE}", builder.ToString());
        }
        UnityEngine.Events.UnityAction ok_handler = new UnityEngine.Events.UnityAction(delegate ()
        {
            // OK goes through BuyDeliveryItem, where CoreManager can still refuse the purchase.
            BuyDeliveryItem();
        });
        UnityEngine.Events.UnityAction cancel_handler = new UnityEngine.Events.UnityAction(delegate ()
        {
            // Nothing!!
        });
        UIManager.Instance.ShowModalPanel(
            message,
            ok_handler, cancel_handler);
    }

    /// <summary>
    /// Closes a round. The Finalize event carries _pickedIndex, and the picked slot is greyed out
    /// with its number cleared and its picked mark shown.
    /// </summary>
    public void ProceedRewardShowing()
    {
        SendPhaseEvent(EvntLobbyDeliveryPhase.PhaseType.Finalize);
        DisableDeliveryRewardUI();
        // If rewards remain, the price text is refreshed and the proceed button hidden. The buy
        // button itself only comes back when Restart_Ready reaches OnEvent. If none remain, every
        // slot and button is hidden.
        if(CoreManager.Instance.CalculateDeliveryRewardRemainCount() > 0)
        {
            if(_txtDeliveryPrice != null)
            {
                int price = CoreManager.Instance.GetDeliveryRewardPrice();
                // A price of 0 or less shows the localized "free" text. Otherwise "N0" adds group
                // separators and no decimals, for example 1500 becomes "1,500" under an English
                // culture.
                if(price <= 0)
                {
                    _txtDeliveryPrice.SetText(ScriptLocalization.Get("Common/free"));
                }
                else
                {
                    _txtDeliveryPrice.SetText(price.ToString("N0"));
                }
            }
            if(_deliveryRewardProceedButton != null)
            {
                _deliveryRewardProceedButton.SetActive(false);
            }
        }
        else
        {
            HideDeliveryMenus();
        }
    }

    /// <summary>
    /// Looks up widgets by fixed paths. Any that are missing stay null, and every later use checks
    /// for null, so the menu works with parts absent.
    /// </summary>
    private void InitializeDeliveryMenus()
    {
        _deliveryUISlots = new List<DeliveryUISlotInfo>();
        // The number display is found by an absolute scene path outside this menu, and it is a
        // TextMeshPro world-space text rather than a UI text.
        GameObject number_obj = GameObject.Find("/BaseCamp/Rooms/Delivery/Number");
        if(number_obj != null)
        {
            _deliveryNumber = number_obj.gameObject;
            _txtDeliveryResult = number_obj.GetComponent<TextMeshPro>();
        }
        Transform panel_trs = transform.Find("Panel");
        if (panel_trs != null)
        {
            _panel = panel_trs.gameObject;
        }
        Transform root_trs = transform.Find("Panel/Slot Information");
        if(root_trs != null)
        {
            // Each child becomes one slot in sibling order, so reordering the children changes
            // which reward a slot shows.
            for(int i=0; i<root_trs.childCount; ++i)
            {
                Transform slot_trs = root_trs.GetChild(i);
                if (slot_trs == null)
                    continue;
                DeliveryUISlotInfo info = new DeliveryUISlotInfo();
                info.Slot = slot_trs.gameObject;
                // The cast gives null for a plain Transform, which turns off the detail panel
                // positioning and the entry animation for that slot.
                info.SlotRectTransform = slot_trs as RectTransform;
                info.BackImage = slot_trs.GetComponent<Image>();
                info.SlotCanvasGroup = slot_trs.GetComponent<CanvasGroup>();
                Transform number_image_trs = slot_trs.Find("Number");
                if (number_image_trs != null)
                {
                    info.NumberBackImage = number_image_trs.GetComponent<Image>();
                }
                Transform number_text_trs = slot_trs.Find("Number/Number");
                if (number_text_trs != null)
                {
                    info.NumberText = number_text_trs.GetComponent<TextMeshProUGUI>();
                }
                Transform picked_trs = slot_trs.Find("Number/Picked");
                if (picked_trs != null)
                {
                    info.PickedMark = picked_trs.gameObject;
                }
                Transform icon_trs = slot_trs.Find("Category");
                if (icon_trs != null)
                {
                    info.CategoryIcon = icon_trs.GetComponent<Image>();
                }
                Transform name_trs = slot_trs.Find("Name");
                if (name_trs != null)
                {
                    info.NameText = name_trs.GetComponent<TextMeshProUGUI>();
                }
                Transform detailed_trs = slot_trs.Find("Detail");
                if(detailed_trs != null)
                {
                    info.DetailedInfo = detailed_trs.gameObject;
                }
                _deliveryUISlots.Add(info);
            }
        }
        Transform buy_button_trs = transform.Find("Panel/Buy Button");
        if (buy_button_trs != null)
        {
            _deliveryBuyButton = buy_button_trs.gameObject;
        }
        Transform proceed_button_trs = transform.Find("Panel/Proceed Button");
        if(proceed_button_trs != null)
        {
            _deliveryRewardProceedButton = proceed_button_trs.gameObject;
        }
        Transform price_trs = transform.Find("Panel/Buy Button/Price/Count");
        if (price_trs != null)
        {
            _txtDeliveryPrice = price_trs.GetComponent<TextMeshProUGUI>();
        }
        Transform detailed_info_trs = transform.Find("Panel/Detailed Information");
        if(detailed_info_trs != null)
        {
            _detailedInformation = detailed_info_trs.gameObject;
            _rttrDetailedInformation = detailed_info_trs as RectTransform;
        }
        Transform ability1_trs = transform.Find("Panel/Detailed Information/Ability 1");
        if(ability1_trs != null)
        {
            _txtDetailedAbility1 = ability1_trs.GetComponent<TextMeshProUGUI>();
        }
        Transform ability2_trs = transform.Find("Panel/Detailed Information/Ability 2");
        if (ability2_trs != null)
        {
            _txtDetailedAbility2 = ability2_trs.GetComponent<TextMeshProUGUI>();
        }
    }

    /// <summary>
    /// Refreshes the price with the same rule as ProceedRewardShowing and shows the buy button. The
    /// buy button and the proceed button are never left visible together by this method.
    /// </summary>
    private void ShowBuyButton()
    {
        if (_txtDeliveryPrice != null)
        {
            int price = CoreManager.Instance.GetDeliveryRewardPrice();
            if (price <= 0)
            {
                _txtDeliveryPrice.SetText(ScriptLocalization.Get("Common/free"));
            }
            else
            {
                _txtDeliveryPrice.SetText(price.ToString("N0"));
            }
        }
        if (_deliveryBuyButton != null)
        {
            _deliveryBuyButton.SetActive(true);
        }
        if (_deliveryRewardProceedButton != null)
        {
            _deliveryRewardProceedButton.SetActive(false);
        }
    }

    /// <summary>
    /// Revisit path: shows all slots at once, with no box events and no entry animation, then ends
    /// the same way as UnveilRewardsProcess. With no rewards it shows nothing, not even the buy
    /// button.
    /// </summary>
    private void ShowDeliveryRewardsInformations()
    {
        ReadOnlyCollection<DeliveryRewardInfo> rewards = CoreManager.Instance.DeliveryRewards;
        if (rewards == null || rewards.Count <= 0)
            return;
        for (int i=0; i<rewards.Count; ++i)
        {
            DeliveryRewardInfo info = rewards[i];
            ShowRewardUISlot(slot_index: i);
            UpdateDeliveryRewardInformation(reward_info: info, slot_index: i);
        }
        ShowBuyButton();
        if(CoreManager.Instance.IsFreeOpenDelivery == false)
        {
            ShowFreeAdMessage();
        }
    }

    /// <summary>
    /// When RequestBuyDeliveryBox returns false, a not-enough-stars dialog is shown instead, and
    /// its OK button opens the shop.
    /// </summary>
    private void BuyDeliveryItem()
    {
        bool purchased = CoreManager.Instance.RequestBuyDeliveryBox();
        if (purchased)
        {
            // This check runs before the roll makes its pick, so the achievement is only granted
            // on a purchase made while nothing in the current set has been picked yet.
            if (CoreManager.Instance.IsPickedDeliveryReward() == false)
            {
                CoreManager.Instance.CompleteAchievement("ach_first_moving_mart");
            }
            if (_deliveryBuyButton != null)
            {
                _deliveryBuyButton.SetActive(false);
            }
            // RollReady only announces the purchase; the roll itself starts when Roll_Ready comes
            // back to OnEvent.
            SendPhaseEvent(EvntLobbyDeliveryPhase.PhaseType.RollReady);
        }
        else
        {
            string message_key = "Lobby/modal_not_enough_star";
            string message = ScriptLocalization.Get(message_key).Replace("\\n", "\n");
            UnityEngine.Events.UnityAction ok_handler = new UnityEngine.Events.UnityAction(delegate ()
            {
                UIManager.Instance.ShowShopPanel();
            });
            UnityEngine.Events.UnityAction cancel_handler = new UnityEngine.Events.UnityAction(delegate ()
            {
                // Nothing!!
            });
            UIManager.Instance.ShowModalPanel(
                message,
                ok_handler, cancel_handler);
        }
    }

    /// <summary>
    /// Restores the normal sprites and the numbers "1", "2", "3" and so on in the reddish color.
    /// This is needed because DisableDeliveryRewardUI blanks a number and
    /// UpdatePickedDeliveryRewardUI turns it white. Picked marks and icons are left for
    /// UpdateDeliveryRewardInformation to set.
    /// </summary>
    private void ResetDeliveryUISlots()
    {
        if (_deliveryUISlots == null)
            return;
        for(int i=0; i<_deliveryUISlots.Count; ++i)
        {
            DeliveryUISlotInfo slot_info = _deliveryUISlots[i];
            if (slot_info.BackImage != null)
            {
                slot_info.BackImage.sprite = NormalBackSprite;
            }
            if (slot_info.NumberBackImage != null)
            {
                slot_info.NumberBackImage.sprite = NormalNumberBackSprite;
            }
			if(slot_info.NumberText != null)
			{
				slot_info.NumberText.SetText((i+1).ToString());
                slot_info.NumberText.color = new Color32(167, 105, 105, 255);
			}
        }
    }

    /// <summary>
    /// Hides all slots, both buttons and the detail panel. The panel itself stays active.
    /// </summary>
    private void HideDeliveryMenus()
    {
        if (_deliveryUISlots != null)
        {
            for (int i = 0; i < _deliveryUISlots.Count; ++i)
            {
                DeliveryUISlotInfo slot_info = _deliveryUISlots[i];
                if (slot_info.Slot != null)
                {
                    slot_info.Slot.SetActive(false);
                }
            }
        }
        if (_deliveryBuyButton != null)
        {
            _deliveryBuyButton.SetActive(false);
        }
        if(_deliveryRewardProceedButton != null)
        {
            _deliveryRewardProceedButton.SetActive(false);
        }
        if(_detailedInformation != null)
        {
            _detailedInformation.SetActive(false);
        }
    }

    /// <summary>
    /// Fills one slot's name, icon, picked mark and detail marker. There is no check for a negative
    /// index, because both callers pass loop indexes starting at 0.
    /// </summary>
    private void UpdateDeliveryRewardInformation(DeliveryRewardInfo reward_info, int slot_index)
    {
        if (_deliveryUISlots == null)
            return;
        if (_deliveryUISlots.Count <= slot_index)
            return;
        StringBuilder builder = ResourceManager.Instance.StringBuilder;
        DeliveryUISlotInfo slot_info = _deliveryUISlots[slot_index];
        string reward_name = "error_name";
        Sprite category_icon = null;
        bool detailed_flag = false;
        switch (reward_info.RewardType)
        {
            case DeliveryRewardType.Vehicle:
                {
                    GameDataEditor.GDEVehicleData data = new GameDataEditor.GDEVehicleData(reward_info.RewardDataKey);
                    if (data != null)
                    {
                        // Vehicle names are shown as stored, while studio equipment names below
                        // are localization keys.
                        reward_name = data.name;
                    }
                    category_icon = VehicleCategoryIcon;
                    detailed_flag = true;
                    break;
                }
            case DeliveryRewardType.StudioEquipment:
                {
                    GameDataEditor.GDEStudioEquipmentData data = new GameDataEditor.GDEStudioEquipmentData(reward_info.RewardDataKey);
                    if (data != null)
                    {
                        reward_name = ScriptLocalization.Get(data.name);
                    }
                    category_icon = SEQCategoryIcon;
                    detailed_flag = true;
                    break;
                }
            case DeliveryRewardType.Star:
                {
                    reward_name = ScriptLocalization.Get("Common/Star");
                    if (builder != null)
                    {
                        builder.Length = 0;
                        // Star and Like rewards show a localized word and the amount with
                        // separators, for example a count of 1200 gives "Star +1,200" in English.
                        // An unknown type keeps "error_name" and a null icon.
                        builder.AppendFormat("{0} +{1:N0}", reward_name, reward_info.Count);
                        reward_name = builder.ToString();
                    }
                    category_icon = StarCategoryIcon;
                    break;
                }
            case DeliveryRewardType.Like:
                {
                    reward_name = ScriptLocalization.Get("Common/Like");
                    if (builder != null)
                    {
                        builder.Length = 0;
                        builder.AppendFormat("{0} +{1:N0}", reward_name, reward_info.Count);
                        reward_name = builder.ToString();
                    }
                    category_icon = LikeCategoryIcon;
                    break;
                }
        }
        if(slot_info.NameText != null)
        {
            slot_info.NameText.SetText(reward_name);
        }
        if(slot_info.PickedMark != null)
        {
            // The mark follows the stored flag, so rewards taken in earlier rounds stay marked on
            // unveil and on revisit.
            slot_info.PickedMark.SetActive(reward_info.Picked);
        }
        if(slot_info.DetailedInfo != null)
        {
            slot_info.DetailedInfo.SetActive(detailed_flag);
        }
        if(slot_info.CategoryIcon != null)
        {
            slot_info.CategoryIcon.sprite = category_icon;
            // Resets the image to the sprite's own size, so icons of different sizes are not
            // stretched.
            slot_info.CategoryIcon.SetNativeSize();
        }
    }

    /// <summary>
    /// Gives the slot where the roll landed the picked look with a white number. Does nothing for
    /// an index outside the slot list.
    /// </summary>
    private void UpdatePickedDeliveryRewardUI()
    {
        if (_deliveryUISlots == null)
            return;
        if (_pickedIndex < 0)
            return;
        if (_deliveryUISlots.Count <= _pickedIndex)
            return;
        DeliveryUISlotInfo slot_info = _deliveryUISlots[_pickedIndex];
        if (slot_info.BackImage != null)
        {
            slot_info.BackImage.sprite = PickedBackSprite;
        }
        if (slot_info.NumberBackImage != null)
        {
            slot_info.NumberBackImage.sprite = PickedNumberBackSprite;
        }
        if(slot_info.NumberText != null)
        {
            slot_info.NumberText.color = Color.white;
        }
    }

    /// <summary>
    /// Gives the finished pick the disabled look it keeps in later rounds: its number is blanked
    /// and its picked mark shown.
    /// </summary>
    private void DisableDeliveryRewardUI()
    {
        if (_deliveryUISlots == null)
            return;
        if (_pickedIndex < 0)
            return;
        if (_deliveryUISlots.Count <= _pickedIndex)
            return;
        DeliveryUISlotInfo slot_info = _deliveryUISlots[_pickedIndex];
        if (slot_info.BackImage != null)
        {
            slot_info.BackImage.sprite = DisabledBackSprite;
        }
        if (slot_info.NumberBackImage != null)
        {
            slot_info.NumberBackImage.sprite = DisabledNumberBackSprite;
        }
        if(slot_info.NumberText != null)
        {
            slot_info.NumberText.SetText(string.Empty);
        }
        if(slot_info.PickedMark != null)
        {
            slot_info.PickedMark.SetActive(true);
        }
    }

    void ShowRewardUISlot(int slot_index)
    {
        if (_deliveryUISlots == null)
            return;
        if (slot_index < 0)
            return;
        if (_deliveryUISlots.Count <= slot_index)
            return;
        DeliveryUISlotInfo slot_info = _deliveryUISlots[slot_index];
        if(slot_info.Slot != null)
        {
            slot_info.Slot.SetActive(true);
        }
    }

    /// <summary>
    /// Opens the boxes one at a time, 0.7 s apart. Each slot's entry runs as its own coroutine, so
    /// the animations overlap. With three rewards the last one starts at 1.4 s and UnveilEnd is
    /// sent at about 2.3 s.
    /// </summary>
    private IEnumerator UnveilRewardsProcess()
    {
        ReadOnlyCollection<DeliveryRewardInfo> rewards = CoreManager.Instance.DeliveryRewards;
        if (rewards == null || rewards.Count <= 0)
            yield break;
        for (int i=0; i<rewards.Count; ++i)
        {
            DeliveryRewardInfo info = rewards[i];
            SendBoxEvent(EvntLobbyDeliveryBox.EventType.Open, i);
            UpdateDeliveryRewardInformation(info, i);
            StartCoroutine(RewardUISlotEnterProcess(i));
            yield return new WaitForSeconds(0.7f);
        }
        yield return new WaitForSeconds(0.2f);
        SendPhaseEvent(EvntLobbyDeliveryPhase.PhaseType.UnveilEnd);
        ShowBuyButton();
        // Same ending as the revisit path: the buy button, then the ad offer when no free open is
        // already available.
        if(CoreManager.Instance.IsFreeOpenDelivery == false)
        {
            ShowFreeAdMessage();
        }
    }

    /// <summary>
    /// Slides one slot up from RewardSlotEnterOffset into its laid-out place while fading it in.
    /// The slot is made active and transparent first, so it never shows at the wrong spot.
    /// </summary>
    private IEnumerator RewardUISlotEnterProcess(int slot_index)
    {
        if (_deliveryUISlots == null)
            yield break;
        if (slot_index < 0)
            yield break;
        if (_deliveryUISlots.Count <= slot_index)
            yield break;
        DeliveryUISlotInfo info = _deliveryUISlots[slot_index];
        if (info.Slot != null)
        {
            info.Slot.SetActive(true);
        }
        if(info.SlotCanvasGroup != null)
        {
            info.SlotCanvasGroup.alpha = 0f;
        }
        RectTransform rttr = info.SlotRectTransform;
        if (rttr == null)
            yield break;

        // The laid-out position is read before the offset is applied, so it is the target to
        // return to.
        Vector2 destination = rttr.anchoredPosition;
        rttr.anchoredPosition += RewardSlotEnterOffset;
        float deceleration = 0f;
        // Stops within 0.1 units of the target. The Min clamp below keeps the slot from
        // overshooting, so the loop can finish.
        while (Mathf.Abs(destination.y - rttr.anchoredPosition.y) > 0.1f)
        {
            // Deceleration grows with elapsed time, so the speed falls in a straight line toward
            // the floor. With the defaults a 60-unit climb takes about 0.2 s.
            deceleration += RewardSlotEnterDecceleration * Time.deltaTime;
            float speed = Mathf.Max(RewardSlotEnterMinSpeed, RewardSlotEnterSpeed - deceleration);
            float move_amount = speed * Time.deltaTime;
            Vector2 pos = rttr.anchoredPosition + new Vector2(0f, move_amount);
            pos.y = Mathf.Min(destination.y, pos.y);
            rttr.anchoredPosition = pos;
            if(info.SlotCanvasGroup != null)
            {
                float alpha = RewardSlotEnterAlphaSpeed * Time.deltaTime;
                info.SlotCanvasGroup.alpha = Mathf.Clamp01(info.SlotCanvasGroup.alpha + alpha);
            }
            yield return null;
        }
        // Snaps to the exact target and full opacity, since at 2 per second the alpha has only
        // reached about 0.4 by then.
        rttr.anchoredPosition = destination;
        if (info.SlotCanvasGroup != null)
        {
            info.SlotCanvasGroup.alpha = 1f;
        }
    }

    /// <summary>
    /// Highlights the slot the roulette is on and gives the others the normal look. Rewards picked
    /// in earlier rounds keep their disabled look, but the current pick takes part like any
    /// unpicked slot. Each step also plays the indicator sound and sends the index to the basecamp.
    /// </summary>
    private void SelectRewardUIOnRoll(int slot_index)
    {
        if (_deliveryUISlots == null)
            return;
        if (slot_index < 0)
            return;
        if (_deliveryUISlots.Count <= slot_index)
            return;
        for (int i=0; i<_deliveryUISlots.Count; ++i)
        {
            DeliveryUISlotInfo slot_info = _deliveryUISlots[i];
            if (slot_info.BackImage == null)
                continue;
            DeliveryRewardInfo info;
            if(CoreManager.Instance.GetDeliveryRewardInfo(i, out info) == false)
            {
                continue;
            }
            // 이미 획득한 보상은 그대로 구매 이미지를 출력한다.
            if(info.Picked == true && i != _pickedIndex)
            {
                continue;
            }
            if (slot_index == i)
            {
                slot_info.BackImage.sprite = PickedBackSprite;
            }
            else
            {
                slot_info.BackImage.sprite = NormalBackSprite;
            }
        }
        MasterAudio.PlaySoundAndForget("MovingMart_Indicator");
        SendRollIndexEvent(slot_index);
    }

    /// <summary>
    /// Final look once the roll stops: the current pick is shown as picked, earlier picks as
    /// disabled and the rest as normal.
    /// </summary>
    private void ResetAllRewardUIOnRoll()
    {
        if (_deliveryUISlots == null)
            return;
        for (int i = 0; i < _deliveryUISlots.Count; ++i)
        {
            DeliveryUISlotInfo slot_info = _deliveryUISlots[i];
            if (slot_info.BackImage == null)
                continue;
            DeliveryRewardInfo info;
            if (CoreManager.Instance.GetDeliveryRewardInfo(i, out info) == false)
            {
                continue;
            }
            if(info.Picked == true)
            {
                if(i == _pickedIndex)
                {
                    slot_info.BackImage.sprite = PickedBackSprite;
                }
                else
                {
                    slot_info.BackImage.sprite = DisabledBackSprite;
                }
            }
            else
            {
                slot_info.BackImage.sprite = NormalBackSprite;
            }
        }
    }

    /// <summary>
    /// Runs the roulette. It sends Roll, asks CoreManager for the pick, cycles quickly for a fixed
    /// number of ticks, slows down until it lands on the picked slot, then shows the result, plays
    /// claps and finally the proceed button.
    /// </summary>
    private IEnumerator RollRewardsProcess()
    {
        if (_rollingCache == null)
            yield break;
        if (_rewardsCache == null)
            yield break;
        SendPhaseEvent(EvntLobbyDeliveryPhase.PhaseType.Roll);
        ReadOnlyCollection<DeliveryRewardInfo> rewards = CoreManager.Instance.DeliveryRewards;
        _rewardsCache.Clear();
        _rewardsCache.AddRange(rewards);
        // A negative result means CoreManager made no pick. The coroutine then ends before any
        // highlight, and the number display keeps the "?" set by OnEvent.
        _pickedIndex = CoreManager.Instance.PickDeliveryReward();
        if (_pickedIndex < 0)
            yield break;
        _rollingCache.Clear();
        for (int i=0; i<_rewardsCache.Count; ++i)
        {
            DeliveryRewardInfo info = _rewardsCache[i];
            if (info.Picked == true)
            {
                continue;
            }
            // Numbers are one-based: for example, unpicked rewards 0, 1 and 3 give [1, 2, 4]. The
            // ending loop only stops after landing on _pickedIndex + 1, so that number must be in
            // this list, and the list must not be empty.
            _rollingCache.Add(i + 1);
        }
        // In the fast phase, elapsed_time counts nominal ticks rather than real time. 0.07 × 36 =
        // 2.52 is the first total past 2.5, so there are exactly 36 highlights.
        float tick = 0.07f;
        float elapsed_time = 0f;
        int roll_index = 0;
        int slot_index = 0;
        while(elapsed_time < 2.5f)
        {
            elapsed_time += tick;
            slot_index = _rollingCache[roll_index];
            if (_txtDeliveryResult != null)
            {
                _txtDeliveryResult.SetText(slot_index.ToString());
                _txtDeliveryResult.color = Color.green;
            }
            SelectRewardUIOnRoll(slot_index - 1);
            roll_index++;
            if(roll_index >= _rollingCache.Count)
            {
                roll_index = 0;
            }
            yield return new WaitForSeconds(tick);
        }
        int ending_count = 0;
        int ending_index = roll_index;
        // The integer Random.Range leaves out its upper bound, so 1 or 2 is added. With three
        // numbers the threshold is 4 or 5: the loop takes at least that many steps, then keeps
        // going until it shows the picked slot.
        int ending_threshold = _rollingCache.Count + UnityEngine.Random.Range(1, 3);
        while (ending_count < ending_threshold || slot_index != _pickedIndex + 1)
        {
            ending_count++;
            ending_index++;
            if (ending_index >= _rollingCache.Count)
            {
                ending_index = 0;
            }
            // Each step waits 0.01 to 0.1 s longer than the one before, so the highlight visibly
            // slows down.
            tick += UnityEngine.Random.Range(0.01f, 0.1f);
            slot_index = _rollingCache[ending_index];
            if (_txtDeliveryResult != null)
            {
                _txtDeliveryResult.SetText(slot_index.ToString());
                _txtDeliveryResult.color = Color.green;
            }
            SelectRewardUIOnRoll(slot_index - 1);
            yield return new WaitForSeconds(tick);
        }
        ResetAllRewardUIOnRoll();
        yield return new WaitForSeconds(0.3f);
        SendPhaseEvent(EvntLobbyDeliveryPhase.PhaseType.Picked);
        if (_txtDeliveryResult != null)
        {
            // The final number shows in red, unlike the green roll numbers.
            _txtDeliveryResult.SetText((_pickedIndex + 1).ToString());
            _txtDeliveryResult.color = Color.red;
        }
        UpdatePickedDeliveryRewardUI();
        if (_rewardsCache.Count >= _pickedIndex)
        {
            DeliveryRewardInfo info = _rewardsCache[_pickedIndex];
            // Rarity Unique or above plays the "02" clap variation; anything lower plays "01".
            if (info.Rarity >= ItemRarityType.Unique)
            {
                MasterAudio.PlaySoundAndForget("MovingMart_Claps", variationName: "02");
            }
            else
            {
                MasterAudio.PlaySoundAndForget("MovingMart_Claps", variationName: "01");
            }
        }
        // After a one-second pause the proceed button appears and the number display is hidden.
        yield return new WaitForSeconds(1f);
        if (_deliveryRewardProceedButton != null)
        {
            _deliveryRewardProceedButton.SetActive(true);
        }
        if(_deliveryNumber != null)
        {
            _deliveryNumber.SetActive(false);
        }
    }

    // I2.Loc 라이브러리에서 사용되는 메시지
    public void OnModifyLocalization()
    {
        // 번역된 문자열이 없다면 처리하지 않습니다.
        if (string.IsNullOrEmpty(Localize.MainTranslation))
            return;
        // Puts the delivery progress in place of {PROGRESS} in the text I2 is about to show. For
        // example, progress 3 with a maximum of 10 gives "<#f38541>3</color>/10". Without the
        // shared builder the placeholder stays.
        StringBuilder builder = ResourceManager.Instance.StringBuilder;
        if (builder == null)
            return;
        int progress = CoreManager.Instance.DeliveryProgress;
        int max = Globals.MaxDeliveryProgress;
        builder.Length = 0;
        builder.AppendFormat("<#f38541>{0}</color>/{1}", progress, max);
        Localize.MainTranslation = Localize.MainTranslation.Replace("{PROGRESS}", builder.ToString());
    }

    // 배달 진행 단계를 전달하는 이벤트 함수.
    void SendPhaseEvent(EvntLobbyDeliveryPhase.PhaseType phase)
    {
        // Nothing is sent if EventManager hands out no event object.
        EvntLobbyDeliveryPhase e = EventManager.Instance.GetEvent<EvntLobbyDeliveryPhase>();
        if (e == null)
            return;
        e.Phase = phase;
        // Only Picked and Finalize carry the chosen slot; every other phase sends -1.
        switch(phase)
        {
            case EvntLobbyDeliveryPhase.PhaseType.Picked:
            case EvntLobbyDeliveryPhase.PhaseType.Finalize:
            {
                e.PickedSlotIndex = _pickedIndex;
                break;
            }
            default:
            {
                e.PickedSlotIndex = -1;
                break;
            }
        }
        EventManager.Instance.QueueEvent(e);
    }

    // 박스 순서 변경 진행도를 전달하는 이벤트
    void SendRollIndexEvent(int slot_index)
    {
        EvntLobbyDeliveryBoxRollIndex e = EventManager.Instance.GetEvent<EvntLobbyDeliveryBoxRollIndex>();
        if (e == null)
            return;
        // The index is zero-based, the same as the slot list.
        e.Index = slot_index;
        EventManager.Instance.QueueEvent(e);
    }

    // 박스 동작을 전달하는 이벤트 함수.
    void SendBoxEvent(EvntLobbyDeliveryBox.EventType type, int slot_index)
    {
        EvntLobbyDeliveryBox e = EventManager.Instance.GetEvent<EvntLobbyDeliveryBox>();
        if (e == null)
            return;   
        e.Type = type;
        // The index is zero-based and matches the reward order in CoreManager.DeliveryRewards.
        e.BoxSlotIndex = slot_index;
        EventManager.Instance.QueueEvent(e);
    }

    // 스틸 배달 박스 관련 메시지를 처리하는 함수
    void OnEvent(EvntBasecampDeliveryPhase e)
    {
        switch(e.Phase)
        {
            // Starts the staged unveil begun by OnEnter's Unveil phase.
            case EvntBasecampDeliveryPhase.PhaseType.MovingMart_Ready:
            {
                StartCoroutine(UnveilRewardsProcess());
                break;
            }
            case EvntBasecampDeliveryPhase.PhaseType.Roll_Ready:
            {
                // Shows the number display with a white "?" before the roll replaces it with green
                // numbers and finally the red picked number.
                if (_deliveryNumber != null)
                {
                    _deliveryNumber.SetActive(true);
                }
                if (_txtDeliveryResult != null)
                {
                    _txtDeliveryResult.SetText("?");
                    _txtDeliveryResult.color = Color.white;
                }
                StartCoroutine(RollRewardsProcess());
                break;
            }
            case EvntBasecampDeliveryPhase.PhaseType.Restart_Ready:
            {
                // Starts the next round by bringing back the buy button and price. The slots keep
                // the looks they had at the end of the last round.
                ShowBuyButton();
                break;
            }
        }
    }
}
