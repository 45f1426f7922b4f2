using System.Collections.Generic;
using Common;
using GameDataEditor;
using I2.Loc;
using UnityEngine;

/// <summary>
/// The game's rules that several scripts share: conversions of the data's ints, reward icons and
/// names, ability texts and crash damage; and finding a panel's objects.
/// </summary>
public static class GameLogicUtility
{
    //---------------------------------------------------------------------------------------------------
    // Conversions
    //---------------------------------------------------------------------------------------------------
    /// <summary>
    /// The data's rarity (1 Common .. 5 Myth) as a Rarity.
    /// </summary>
    public static Rarity ConvertToRarity(int rarity)
    {
        return (Rarity)rarity;
    }

    /// <summary>
    /// The data's ability key as the user status it raises.
    /// </summary>
    public static UserStatusType ConvertToUserStatus(int abilityKey)
    {
        return (UserStatusType)abilityKey;
    }

    /// <summary>
    /// The colour names are drawn in for a rarity.
    /// </summary>
    public static Color GetRarityColor(Rarity rarity)
    {
        switch (rarity)
        {
            case Rarity.Rare:
                return new Color(0.25f, 0.6f, 1f);
            case Rarity.Epic:
                return new Color(0.7f, 0.35f, 1f);
            case Rarity.Legendary:
                return new Color(1f, 0.6f, 0.1f);
            case Rarity.Myth:
                return new Color(1f, 0.25f, 0.3f);
            default:
                return Color.white;
        }
    }

    //---------------------------------------------------------------------------------------------------
    // Texts
    //---------------------------------------------------------------------------------------------------
    /// <summary>
    /// The text of an ability, e.g. "+5% like income": the term Common/ability_(status in lower
    /// case) with the value in place of {VALUE}.
    /// </summary>
    public static string AssembleAbilityString(UserStatusType type, float value)
    {
        string term = "Common/ability_" + type.ToString().ToLower();
        return ScriptLocalization.Get(term).Replace("{VALUE}", value.ToString("0.##"));
    }

    /// <summary>
    /// The text of a region's equipment set reward: the names of the studio equipment of the set.
    /// </summary>
    public static string AssembleSEQSetRewardString(string seqSetKey)
    {
        List<string> keys;
        GDEDataManager.GetAllDataKeysBySchema("StudioEquipment", out keys);

        List<string> names = new List<string>();
        foreach (string key in keys)
        {
            GDEStudioEquipmentData data = new GDEStudioEquipmentData(key);
            if (data.set == seqSetKey)
            {
                names.Add(ScriptLocalization.Get(data.name));
            }
        }
        string text = ScriptLocalization.Get("Lobby/plf_region_reward_seq_set");
        return text.Replace("{VALUE}", string.Join(", ", names));
    }

    //---------------------------------------------------------------------------------------------------
    // Rewards (category is a RewardCategory; key names the vehicle, platform or equipment)
    //---------------------------------------------------------------------------------------------------
    public static Sprite GetRewardItemIcon(int category, string key)
    {
        ResourceManager resources = ResourceManager.Instance;
        switch ((RewardCategory)category)
        {
            case RewardCategory.Vehicle:
                return resources.GetVehicleIcon(new GDEVehicleData(key).icon_index);
            case RewardCategory.Platform:
                return resources.GetPlatformIcon(new GDEPlatformData(key).icon_index);
            case RewardCategory.StudioEquipment:
                return resources.GetSEQCategoryIcon((StudioEquipmentType)new GDEStudioEquipmentData(key).type);
            case RewardCategory.RewardCard:
                return resources.RewardCardIcon;
            case RewardCategory.GiftBox:
                return resources.GiftBoxIcon;
            default:
                return null;
        }
    }

    /// <summary>
    /// The name of a reward: the vehicle's or platform's name, the equipment's localised name, or
    /// the currency with the amount (id) for the star and like packages.
    /// </summary>
    public static string GetRewardItemName(int category, int id, string key)
    {
        switch ((RewardCategory)category)
        {
            case RewardCategory.Vehicle:
                return new GDEVehicleData(key).name;
            case RewardCategory.Platform:
                return new GDEPlatformData(key).name;
            case RewardCategory.StudioEquipment:
                return ScriptLocalization.Get(new GDEStudioEquipmentData(key).name);
            case RewardCategory.RewardCard:
                return string.Format("{0} +{1:N0}", ScriptLocalization.Get("Common/Star"), id);
            case RewardCategory.GiftBox:
                return string.Format("{0} +{1:N0}", ScriptLocalization.Get("Common/Like"), id);
            default:
                return string.Empty;
        }
    }

    //---------------------------------------------------------------------------------------------------
    // Damage
    //---------------------------------------------------------------------------------------------------
    /// <summary>
    /// Damage of a crash into a block (a wall, a building): one point per unit of speed.
    /// </summary>
    public static int CalculateBlockCrashDamage(float speed)
    {
        return Mathf.FloorToInt(speed);
    }

    /// <summary>
    /// Damage to a vehicle of selfMass crashing into one of otherMass: twice the relative speed,
    /// scaled by the other's share of the two masses, so the lighter vehicle takes more. Two
    /// vehicles of the same mass at a relative speed of 20 take 20 each.
    /// </summary>
    public static int CalculateVehicleCrashDamage(float selfMass, float otherMass, Vector3 relativeVelocity)
    {
        float share = otherMass / (selfMass + otherMass);
        return Mathf.FloorToInt(relativeVelocity.magnitude * 2f * share);
    }

    //---------------------------------------------------------------------------------------------------
    // Player's state
    //---------------------------------------------------------------------------------------------------
    /// <summary>
    /// Skill uses of a game: the current vehicle's ammo plus the player's Vehicle_Skill_Max_Count.
    /// </summary>
    public static int CalculateMaxSkillCount()
    {
        CoreManager core = CoreManager.Instance;
        return core.CurrentVehicleData.max_ammo_count + Mathf.FloorToInt(core.GetUserStatus(UserStatusType.Vehicle_Skill_Max_Count));
    }

    /// <summary>
    /// Progress towards a region's unlock condition (a CommonConstants.UNLOCK_CATEGORY) on the
    /// region or platform key: viewers collected, stars earned, or platform rewards achieved
    /// (chips). The target is what the count is compared with; the count is not capped.
    /// </summary>
    public static int CalculateRegionUnlockConditionCount(int category, int target, string key)
    {
        CoreManager core = CoreManager.Instance;
        List<string> platforms = new List<string>();
        switch ((CommonConstants.UNLOCK_CATEGORY)category)
        {
            case CommonConstants.UNLOCK_CATEGORY.SAVE_COLLECT_REGION:
            case CommonConstants.UNLOCK_CATEGORY.SAVE_STAR_REGION:
            case CommonConstants.UNLOCK_CATEGORY.SAVE_GET_MISSIONLESS_ALLCHIP_REGION:
                GDERegionData region = core.GetRegionData(key);
                platforms.AddRange(new string[] { region.platform_id_1, region.platform_id_2, region.platform_id_3, region.platform_id_4, region.platform_id_5 });
                break;
            default:
                platforms.Add(key);
                break;
        }

        int count = 0;
        foreach (string platform in platforms)
        {
            PlatformInfo info;
            if (!core.GetPlatformInfo(platform, out info))
            {
                continue;
            }
            switch ((CommonConstants.UNLOCK_CATEGORY)category)
            {
                case CommonConstants.UNLOCK_CATEGORY.SAVE_COLLECT_REGION:
                case CommonConstants.UNLOCK_CATEGORY.SAVE_COLLECT_PLATFORM:
                    count += info.TotalViewer;
                    break;
                case CommonConstants.UNLOCK_CATEGORY.SAVE_STAR_REGION:
                case CommonConstants.UNLOCK_CATEGORY.SAVE_STAR_PLATFORM:
                    count += info.TotalStarCount;
                    break;
                default:
                    bool[] chips = { info.AchieveReward1, info.AchieveReward2, info.AchieveReward3, info.AchieveReward4, info.AchieveReward5, info.AchieveReward6 };
                    count += System.Array.FindAll(chips, c => c).Length;
                    break;
            }
        }
        return count;
    }

    //---------------------------------------------------------------------------------------------------
    // Scene
    //---------------------------------------------------------------------------------------------------
    /// <summary>
    /// The object at path under parent, or null.
    /// </summary>
    public static GameObject FindObject(Transform parent, string path)
    {
        Transform tr = parent.Find(path);
        return (tr != null) ? tr.gameObject : null;
    }
}
