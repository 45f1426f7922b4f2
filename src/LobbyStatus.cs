/*
 * Shows the lobby status screen. It is a panel and background pair whose text rows list each user
 * status as a default figure with a coloured bonus in parentheses, plus icons for the current
 * platform and vehicle. Awake looks up every text and image once by child path and caches it.
 * ShowPanel switches the objects on and rebuilds every row from CoreManager, so the numbers
 * reflect the state at the moment of opening and are not refreshed while the panel stays open. All
 * rows are formatted in the one StringBuilder from ResourceManager, and a row whose child was not
 * found stays null and is skipped on every refresh.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LobbyStatus : MonoBehaviour
{
    // -----------------------------------------------------------------------------------

    private GameObject          _panel;
    /// <summary>
    /// Shown and hidden together with _panel, but IsOpenPanel looks only at _panel.
    /// </summary>
    private GameObject          _background;

    /// <summary>
    /// Both icons are written in UpdateCurrentSelections; only the vehicle icon gets a tint, which
    /// depends on ownership.
    /// </summary>
    private Image               _imgPlatformIcon;
    private Image               _imgVehicleIcon;

    /// <summary>
    /// Each TextMeshProUGUI field is the Count child of one status row. It is cached by the
    /// matching Initialize method and written by the matching Update method.
    /// </summary>
    private TextMeshProUGUI     _txtCommission;

    private TextMeshProUGUI     _txtInitialViewerCount;
    private TextMeshProUGUI     _txtMaxViewerCount;
    private TextMeshProUGUI     _txtViewerIncrement;
    private TextMeshProUGUI     _txtViewerInitialIncrement;

    private TextMeshProUGUI     _txtAPPositive;
    private TextMeshProUGUI     _txtAPLevelUpRewardIncrement;
    private TextMeshProUGUI     _txtAPConditionIncrement;

    private TextMeshProUGUI     _txtLikeIncomeIncrement;
    private TextMeshProUGUI     _txtLikeResultBonus;

    private TextMeshProUGUI     _txtVehicleDamageIncrement;
    private TextMeshProUGUI     _txtVehicleDamageDecrement;
    /// <summary>
    /// HP max is the only vehicle row that is not written at all when no vehicle data is current.
    /// </summary>
    private TextMeshProUGUI     _txtVehicleHPMax;
    private TextMeshProUGUI     _txtVehicleHPRegeneration;
    /// <summary>
    /// Skill max and skill duration add a base taken from CurrentVehicleData to the default status
    /// value.
    /// </summary>
    private TextMeshProUGUI     _txtVehicleSkillMax;
    private TextMeshProUGUI     _txtVehicleSkillDuration;
    private TextMeshProUGUI     _txtVehicleSkillRegeneration;

    // -----------------------------------------------------------------------------------

    private void Awake()
    {
        // transform.Find takes a path relative to this object; when the child is missing it
        // returns null and the field stays unset.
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

        // These calls only cache components. Nothing is written until ShowPanel runs the Update
        // methods, so before the first ShowPanel the texts hold whatever the objects already had.
        InitializeCommissionPanel();
        InitializeViewersPanel();
        InitializeActionProgressPanel();
        InitializeLikePanel();
        InitializeVehiclePanel();
        InitializeCurrentSelections();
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

        // Each Update method reads CoreManager on its own and writes only its own fields, so no
        // method depends on another's result. They do share one builder, and each block clears it
        // before use.
        UpdateCommissionPanel();
        UpdateViewersPanel();
        UpdateActionProgressPanel();
        UpdateLikePanel();
        UpdateVehiclePanel();
        UpdateCurrentSelections();
    }

    public void HidePanel()
    {
        if( _panel != null )
        {
            _panel.SetActive(false);
        }
        if( _background != null )
        {
            _background.SetActive(false);
        }
    }

    /// <summary>
    /// activeInHierarchy is false when this object or any parent is inactive, even if _panel itself
    /// is set active. When no panel was found, this reports closed.
    /// </summary>
    public bool IsOpenPanel()
    {
        if( _panel != null )
        {
            return _panel.activeInHierarchy;
        }
        return false;
    }

    // -----------------------------------------------------------------------------------

    private void InitializeCommissionPanel()
    {
        // The commission row is a single text, shown as a percentage.
        var tr = transform.Find("Panel/Status/Commission/Decrement/Count");
        if( tr != null )
        {
            _txtCommission = tr.GetComponent<TextMeshProUGUI>();
        }
    }

    private void UpdateCommissionPanel()
    {
        // The builder is shared; if ResourceManager has none, the row is left untouched.
        var sb = ResourceManager.Instance.StringBuilder;
        if( _txtCommission != null && sb != null )
        {
            // The default and additional values come from two CoreManager calls for the same
            // status type. They are not summed: the bonus is printed beside the default.
            var type = Common.UserStatusType.Commission_Decrement;
            var defaultValue    = CoreManager.Instance.GetUserDefaultStatus(type);
            var additionalValue = CoreManager.Instance.GetUserAdditionalStatus(type);
            // Setting Length to 0 drops whatever text a previous row or another user of the shared
            // builder left behind.
            sb.Length = 0;
            // F1 rounds both values to one decimal. For example, default 12.5 and additional 2.34
            // give "12.5% (+2.3%)", with the bonus inside a TextMeshPro colour tag that renders as
            // colour rather than literal characters.
            sb.AppendFormat("{0:F1}% <#06A805FF>(+{1:F1}%)</color>",      defaultValue, additionalValue);
            // ToString produces a separate string, so the next row can reuse the builder without
            // changing this text.
            _txtCommission.SetText(sb.ToString());
        }
    }

    // -----------------------------------------------------------------------------------

    private void InitializeViewersPanel()
    {
        // Each viewer row is looked up on its own, so one missing entry does not stop the others
        // from being cached.
        var tr = transform.Find("Panel/Status/Viewer/Initial Count/Count");
        if( tr != null )
        {
            _txtInitialViewerCount = tr.GetComponent<TextMeshProUGUI>();
        }
        tr = transform.Find("Panel/Status/Viewer/Max Count/Count");
        if( tr != null )
        {
            _txtMaxViewerCount = tr.GetComponent<TextMeshProUGUI>();
        }
        tr = transform.Find("Panel/Status/Viewer/Initial Increment/Count");
        if( tr != null )
        {
            _txtViewerInitialIncrement = tr.GetComponent<TextMeshProUGUI>();
        }
        tr = transform.Find("Panel/Status/Viewer/Base Increment/Count");
        if( tr != null )
        {
            _txtViewerIncrement = tr.GetComponent<TextMeshProUGUI>();
        }
    }

    private void UpdateViewersPanel()
    {
        var sb = ResourceManager.Instance.StringBuilder;
        // The platform is fetched once for the two rows that add a platform base. A null platform
        // makes that base 0; it does not skip the row.
        var platform = CoreManager.Instance.GetCurrentPlatformData();

        if( _txtInitialViewerCount != null && sb != null )
        {
            var type = Common.UserStatusType.Viewer_Initial_Count;
            var defaultValue    = CoreManager.Instance.GetUserDefaultStatus(type);
            var additionalValue = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            // Casting to int truncates toward zero, so 12.9 shows as 12. N0 then adds group
            // separators for the current culture, so 1500 shows as "1,500" under en-US.
            sb.AppendFormat("{0:N0} <#06A805FF>(+{1:N0})</color>",      (int)defaultValue, (int)additionalValue);
            _txtInitialViewerCount.SetText(sb.ToString());
        }

        if( _txtMaxViewerCount != null && sb != null )
        {
            var baseValue = platform != null ? platform.max_viewer : 0;
            var type = Common.UserStatusType.Viewer_Max_Count;
            // Max count is the platform's max_viewer plus the floored default. For example,
            // max_viewer 1000 and default 250.7 give 1250, and the bonus is floored on its own and
            // only displayed.
            var defaultValue    = baseValue + Mathf.FloorToInt(CoreManager.Instance.GetUserDefaultStatus(type));
            var additionalValue = Mathf.FloorToInt(CoreManager.Instance.GetUserAdditionalStatus(type));
            sb.Length = 0;
            sb.AppendFormat("{0:N0} <#06A805FF>(+{1:N0})</color>",      defaultValue, additionalValue);
            _txtMaxViewerCount.SetText(sb.ToString());
        }

        if( _txtViewerInitialIncrement != null && sb != null )
        {
            var type = Common.UserStatusType.Viewer_Initial_Increment;
            var defaultValue    = CoreManager.Instance.GetUserDefaultStatus(type);
            var additionalValue = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            // One decimal, followed by an inline sprite tag and a /s suffix inside a smaller size
            // tag.
            sb.AppendFormat("{0:F1} <#06A805FF>(+{1:F1})</color> <size=-1><sprite=12>/s</size>",      defaultValue, additionalValue);
            _txtViewerInitialIncrement.SetText(sb.ToString());
        }

        if( _txtViewerIncrement != null && sb != null )
        {
            var baseValue = platform != null ? platform.viewer_increment : 0f;
            var type = Common.UserStatusType.Viewer_Base_Increment;
            // Here the platform base is added after the status and the value stays a float. For
            // example, default 0.5 plus viewer_increment 2 shows "2.5".
            var defaultValue    = CoreManager.Instance.GetUserDefaultStatus(type) + baseValue;
            var additionalValue = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            // The bonus uses F2 while the main value uses F1, so a bonus of 0.126 shows as
            // "+0.13". The unit suffix is /10s.
            sb.AppendFormat("{0:F1} <#06A805FF>(+{1:F2})</color> <size=-1><sprite=12>/10s</size>",      defaultValue, additionalValue);
            _txtViewerIncrement.SetText(sb.ToString());
        }
    }

    // -----------------------------------------------------------------------------------

    private void InitializeActionProgressPanel()
    {
        // If the Action Progress container is missing, all three AP fields stay null and their
        // rows are skipped on every refresh.
        var targetPanel = transform.Find("Panel/Status/Action Progress/");
        if( targetPanel == null )
        {
            return;
        }

        var tr = targetPanel.Find("Positive Increment/Count");
        if( tr != null )
        {
            _txtAPPositive = tr.GetComponent<TextMeshProUGUI>();
        }
        tr = targetPanel.Find("Level Up Reward Increment/Count");
        if( tr != null )
        {
            _txtAPLevelUpRewardIncrement = tr.GetComponent<TextMeshProUGUI>();
        }
        tr = targetPanel.Find("Condition Increment/Count");
        if( tr != null )
        {
            _txtAPConditionIncrement = tr.GetComponent<TextMeshProUGUI>();
        }
    }

    private void UpdateActionProgressPanel()
    {
        var sb = ResourceManager.Instance.StringBuilder;
        if( _txtAPPositive != null && sb != null )
        {
            var type = Common.UserStatusType.AP_Positive_Increment;
            var defaultValue    = CoreManager.Instance.GetUserDefaultStatus(type);
            var additionalValue = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            // The positive and level-up reward rows are one-decimal percentages, in the same
            // layout as the commission row.
            sb.AppendFormat("{0:F1}% <#06A805FF>(+{1:F1}%)</color>",      defaultValue, additionalValue);
            _txtAPPositive.SetText(sb.ToString());
        }

        if( _txtAPLevelUpRewardIncrement != null && sb != null )
        {
            var type = Common.UserStatusType.AP_LevelUp_Reward_Increment;
            var defaultValue    = CoreManager.Instance.GetUserDefaultStatus(type);
            var additionalValue = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            sb.AppendFormat("{0:F1}% <#06A805FF>(+{1:F1}%)</color>",      defaultValue, additionalValue);
            _txtAPLevelUpRewardIncrement.SetText(sb.ToString());
        }

        if( _txtAPConditionIncrement != null && sb != null )
        {
            var type = Common.UserStatusType.AP_Condition_Increment;
            var defaultValue    = CoreManager.Instance.GetUserDefaultStatus(type);
            var additionalValue = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            // This row uses the default number format instead of F1 and has no percent sign, so 3
            // shows as "3" and 2.5 as "2.5".
            sb.AppendFormat("{0} <#06A805FF>(+{1})</color>",      defaultValue, additionalValue);
            _txtAPConditionIncrement.SetText(sb.ToString());
        }
    }

    // -----------------------------------------------------------------------------------

    private void InitializeLikePanel()
    {
        // Both Like rows are looked up by full path from this object.
        var tr = transform.Find("Panel/Status/Like/Income Increment/Count");
        if( tr != null )
        {
            _txtLikeIncomeIncrement = tr.GetComponent<TextMeshProUGUI>();
        }
        tr = transform.Find("Panel/Status/Like/Result Bonus/Count");
        if( tr != null )
        {
            _txtLikeResultBonus = tr.GetComponent<TextMeshProUGUI>();
        }
    }

    private void UpdateLikePanel()
    {
        var sb = ResourceManager.Instance.StringBuilder;
        if( _txtLikeIncomeIncrement != null && sb != null )
        {
            // Both Like rows are one-decimal percentages, in the same layout as the commission
            // row.
            var type = Common.UserStatusType.Like_Income_Base_Increment;
            var defaultValue    = CoreManager.Instance.GetUserDefaultStatus(type);
            var additionalValue = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            sb.AppendFormat("{0:F1}% <#06A805FF>(+{1:F1}%)</color>",      defaultValue, additionalValue);
            _txtLikeIncomeIncrement.SetText(sb.ToString());
        }

        if( _txtLikeResultBonus != null && sb != null )
        {
            var type = Common.UserStatusType.Like_Result_Bonus;
            var defaultValue    = CoreManager.Instance.GetUserDefaultStatus(type);
            var additionalValue = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            sb.AppendFormat("{0:F1}% <#06A805FF>(+{1:F1}%)</color>",      defaultValue, additionalValue);
            _txtLikeResultBonus.SetText(sb.ToString());
        }
    }

    // -----------------------------------------------------------------------------------

    private void InitializeVehiclePanel()
    {
        // Vehicle rows are looked up under the Vehicle container; if it is missing, every vehicle
        // field stays null.
        var targetPanel = transform.Find("Panel/Status/Vehicle");
        if( targetPanel == null )
        {
            return;
        }

        var tr = targetPanel.Find("Damage Increment/Count");
        if( tr != null )
        {
            _txtVehicleDamageIncrement = tr.GetComponent<TextMeshProUGUI>();
        }
        tr = targetPanel.Find("Damage Decrement/Count");
        if( tr != null )
        {
            _txtVehicleDamageDecrement = tr.GetComponent<TextMeshProUGUI>();
        }
        tr = targetPanel.Find("HP Max/Count");
        if( tr != null )
        {
            _txtVehicleHPMax = tr.GetComponent<TextMeshProUGUI>();
        }
        tr = targetPanel.Find("HP Regeneration/Count");
        if( tr != null )
        {
            _txtVehicleHPRegeneration = tr.GetComponent<TextMeshProUGUI>();
        }
        tr = targetPanel.Find("Skill Max/Count");
        if( tr != null )
        {
            _txtVehicleSkillMax = tr.GetComponent<TextMeshProUGUI>();
        }
        tr = targetPanel.Find("Skill Duration/Count");
        if( tr != null )
        {
            _txtVehicleSkillDuration = tr.GetComponent<TextMeshProUGUI>();
        }
        tr = targetPanel.Find("Skill Regeneration/Count");
        if( tr != null )
        {
            _txtVehicleSkillRegeneration = tr.GetComponent<TextMeshProUGUI>();
        }
    }

    private void UpdateVehiclePanel()
    {
        var sb = ResourceManager.Instance.StringBuilder;
        // The current vehicle supplies the base for HP max, skill max and skill duration. The
        // damage and regeneration rows use status values only.
        var vehicle = CoreManager.Instance.CurrentVehicleData;

        if( _txtVehicleDamageIncrement != null && sb != null )
        {
            var type = Common.UserStatusType.Vehicle_Attack_Damage_Increment;
            var defaultValue    = CoreManager.Instance.GetUserDefaultStatus(type);
            var additionalValue = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            sb.AppendFormat("{0:F1}% <#06A805FF>(+{1:F1}%)</color>",      defaultValue, additionalValue);
            _txtVehicleDamageIncrement.SetText(sb.ToString());
        }

        if( _txtVehicleDamageDecrement != null && sb != null )
        {
            var type = Common.UserStatusType.Vehicle_Hit_Damage_Decrement;
            var defaultValue    = CoreManager.Instance.GetUserDefaultStatus(type);
            var additionalValue = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            sb.AppendFormat("{0:F1}% <#06A805FF>(+{1:F1}%)</color>",      defaultValue, additionalValue);
            _txtVehicleDamageDecrement.SetText(sb.ToString());
        }

        // Unlike the other vehicle rows, HP max is skipped when no vehicle is current, so it keeps
        // its previous text.
        if( _txtVehicleHPMax != null && sb != null && vehicle != null )
        {
            var baseValue = vehicle != null ? vehicle.max_health : 0;
            var type = Common.UserStatusType.Vehicle_HP_Max_Increment;
            // For example, max_health 100 and default 20.9 give 120; the floored bonus is shown
            // beside it, not added.
            var defaultValue    = baseValue + Mathf.FloorToInt(CoreManager.Instance.GetUserDefaultStatus(type));
            var additionalValue = Mathf.FloorToInt(CoreManager.Instance.GetUserAdditionalStatus(type));
            sb.Length = 0;
            sb.AppendFormat("{0} <#06A805FF>(+{1})</color>",      defaultValue, additionalValue);
            _txtVehicleHPMax.SetText(sb.ToString());
        }

        if( _txtVehicleHPRegeneration != null && sb != null )
        {
            var type = Common.UserStatusType.Vehicle_HP_Regeneration;
            var defaultValue    = CoreManager.Instance.GetUserDefaultStatus(type);
            var additionalValue = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            sb.AppendFormat("{0:F1} <#06A805FF>(+{1:F1})</color>",      defaultValue, additionalValue);
            _txtVehicleHPRegeneration.SetText(sb.ToString());
        }

        if( _txtVehicleSkillMax != null && sb != null )
        {
            // With no vehicle, skill max uses a base of 0 and shows the floored status value
            // alone.
            var baseValue = vehicle != null ? vehicle.max_ammo_count : 0;
            var type = Common.UserStatusType.Vehicle_Skill_Max_Count;
            var defaultValue    =  baseValue + Mathf.FloorToInt(CoreManager.Instance.GetUserDefaultStatus(type));
            var additionalValue = Mathf.FloorToInt(CoreManager.Instance.GetUserAdditionalStatus(type));
            sb.Length = 0;
            sb.AppendFormat("{0} <#06A805FF>(+{1})</color>",      defaultValue, additionalValue);
            _txtVehicleSkillMax.SetText(sb.ToString());
        }

        if( _txtVehicleSkillDuration != null && sb != null )
        {
            float baseValue = 0;
            // activation_time counts only when the vehicle's has_skill is set; otherwise the
            // duration is the status value alone. For example, activation_time 5, default 1.5 and
            // additional 0.5 show "6.5 (+0.5) s".
            if( vehicle != null && vehicle.has_skill )
            {
                baseValue = vehicle.activation_time;
            }
            var type = Common.UserStatusType.Vehicle_Skill_Duration_Increment;
            var defaultValue    = baseValue + CoreManager.Instance.GetUserDefaultStatus(type);
            var additionalValue = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            sb.AppendFormat("{0:F1} <#06A805FF>(+{1:F1})</color> s",      defaultValue, additionalValue);
            _txtVehicleSkillDuration.SetText(sb.ToString());
        }

        if( _txtVehicleSkillRegeneration != null && sb != null )
        {
            var type = Common.UserStatusType.Vehicle_Skill_Regeneration;
            var defaultValue    = CoreManager.Instance.GetUserDefaultStatus(type);
            var additionalValue = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            // Two decimals on both values, so 0.126 shows as 0.13.
            sb.AppendFormat("{0:F2} <#06A805FF>(+{1:F2})</color>",      defaultValue, additionalValue);
            _txtVehicleSkillRegeneration.SetText(sb.ToString());
        }
    }

    // -----------------------------------------------------------------------------------

    private void InitializeCurrentSelections()
    {
        // Both selection icons are plain Image components on the Current Selections children.
        var tr = transform.Find("Panel/Current Selections/Platform");
        if( tr != null)
        {
            _imgPlatformIcon = tr.GetComponent<Image>();
        }
        tr = transform.Find("Panel/Current Selections/Vehicle");
        if( tr != null)
        {
            _imgVehicleIcon = tr.GetComponent<Image>();
        }
    }

    private void UpdateCurrentSelections()
    {
        var vehicle = CoreManager.Instance.CurrentVehicleData;
        // The icon changes only for a current vehicle with a non-empty Key; otherwise the previous
        // sprite and tint stay.
        if( vehicle != null && !string.IsNullOrEmpty(vehicle.Key) && _imgVehicleIcon != null )
        {
            _imgVehicleIcon.sprite = ResourceManager.Instance.GetVehicleIcon(vehicle.icon_index);
            // Owned vehicles show the sprite untinted. Others get a grey, partly transparent
            // colour, which the Image multiplies into the sprite.
            if( CoreManager.Instance.IsOwnedVehicle(vehicle.Key) )
            {
                _imgVehicleIcon.color = Color.white;
            }
            else
            {
                _imgVehicleIcon.color = new Color32(137, 137, 137, 120);
            }
        }

        var platform = CoreManager.Instance.GetCurrentPlatformData();
        // The platform icon gets the same Key check but no ownership tint.
        if( platform != null && !string.IsNullOrEmpty(platform.Key) && _imgPlatformIcon != null )
        {
            _imgPlatformIcon.sprite = ResourceManager.Instance.GetPlatformIcon(platform.icon_index);
        }
    }

}
