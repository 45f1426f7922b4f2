using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Common;
using DarkTonic.MasterAudio;
using GameDataEditor;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Networking;

/// <summary>
/// The game's core, the scene's first object. It loads the game at start (the object pool is
/// pre-warmed step by step while EvntGameInitialLoading reports Start, InProgress and End) and
/// keeps the player's state: the wallet, vehicles, studio equipment, platforms and regions, the
/// moving mart, the vehicle shop, options. The state is saved as JSON in the save file.
/// </summary>
public class CoreManager : MonoBehaviour
{
    //////////////////////////////////////////////////////////////////////////
    private static CoreManager _instance = null;
    public static CoreManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(CoreManager)) as CoreManager;
            }
            return _instance;
        }
    }

    private const string SaveFileName = "save.json";
    private const int StartingStarCount = 500;
    private const int DeliveryRewardCount = 6;
    private const int DeliveryBasePrice = 100;

    /// <summary>Star price of a vehicle by rarity (Common .. Myth).</summary>
    private static readonly int[] VehiclePrices = { 200, 500, 1200, 3000, 8000 };
    /// <summary>Base weight of each rarity (Common .. Myth) in the vehicle shop.</summary>
    private static readonly int[] VehicleShopBaseWeights = { 1000, 400, 150, 40, 10 };

    private UserSaveData _data = null;
    private List<string> _vehicleKeys = null;
    private List<string> _seqKeys = null;
    private List<string> _platformKeys = null;
    private List<string> _regionKeys = null;
    private List<GDEBrandData> _brands = new List<GDEBrandData>();

    public GamePhaseType Phase { get; private set; }
    public bool IsGameStartProgress { get; private set; }
    public bool IsReturnToLobbyProgress { get; private set; }
    public bool IsRedeemProgress { get; private set; }
    public Camera GameCamera { get; private set; }
    public GameCameraController GameCameraController { get; private set; }
    public LobbyCameraController LobbyCameraController { get; private set; }
    public GDEVehicleData PickedVehicleData { get; private set; }

    public int StarCount { get { return _data.StarCount; } }
    public int LikeCount { get { return _data.LikeCount; } }
    public string UserName { get { return _data.UserName; } }
    public string UUID { get { return _data.UUID; } }
    public bool RegisteredUserName { get { return _data.RegisteredUserName; } }
    public bool NoAds { get { return _data.NoAds; } }
    public int ControlOptionType { get { return _data.ControlOptionType; } }
    public string CurrentPlatformKey { get { return _data.CurrentPlatformKey; } }
    public string CurrentRegionKey { get { return _data.CurrentRegionKey; } }
    public GDEVehicleData CurrentVehicleData { get { return new GDEVehicleData(_data.CurrentVehicleKey); } }
    public List<GDEBrandData> Brands { get { return _brands; } }
    public int RentedSlotIndex { get { return _data.RentedSlotIndex; } }

    private void Awake()
    {
        GDEDataManager.Init("gde_data");
        GDEDataManager.GetAllDataKeysBySchema("Vehicle", out _vehicleKeys);
        GDEDataManager.GetAllDataKeysBySchema("StudioEquipment", out _seqKeys);
        GDEDataManager.GetAllDataKeysBySchema("Platform", out _platformKeys);
        GDEDataManager.GetAllDataKeysBySchema("Region", out _regionKeys);
        List<string> brand_keys;
        GDEDataManager.GetAllDataKeysBySchema("Brand", out brand_keys);
        foreach (string key in brand_keys)
        {
            _brands.Add(new GDEBrandData(key));
        }

        LoadData();
        MasterAudio.PlaylistsMuted = _data.BGMMuted;
        MasterAudio.MixerMuted = _data.SFXMuted;

        Phase = GamePhaseType.Lobby;
        GameCameraController = FindObjectOfType<GameCameraController>();
        GameCamera = GameCameraController != null ? GameCameraController.GetComponent<Camera>() : null;
        LobbyCameraController = FindObjectOfType<LobbyCameraController>();
    }

    private void Start()
    {
        EventManager.Instance.AddListener<EvntLobbyPlatformActivate>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbyPlatformSelect>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbyDeliveryPhase>(OnEvent);
        StartCoroutine(InitialLoadingProcess());
    }

    //---------------------------------------------------------------------------------------------------
    // Loading
    //---------------------------------------------------------------------------------------------------
    private IEnumerator InitialLoadingProcess()
    {
        SendInitialLoadingEvent(EvntGameInitialLoading.PhaseType.Start);
        yield return null;

        ObjectPoolManager.Instance.BeginLoading();
        bool loading = true;
        while (loading)
        {
            loading = ObjectPoolManager.Instance.LoadNext();
            SendInitialLoadingEvent(EvntGameInitialLoading.PhaseType.InProgress);
            yield return null;
        }

        SendInitialLoadingEvent(EvntGameInitialLoading.PhaseType.End);
    }

    private void SendInitialLoadingEvent(EvntGameInitialLoading.PhaseType phase)
    {
        EvntGameInitialLoading e = EventManager.Instance.GetEvent<EvntGameInitialLoading>();
        if (e != null)
        {
            e.Phase = phase;
            EventManager.Instance.QueueEvent(e);
        }
    }

    //---------------------------------------------------------------------------------------------------
    // Save
    //---------------------------------------------------------------------------------------------------
    private string SaveFilePath
    {
        get { return Path.Combine(Application.persistentDataPath, SaveFileName); }
    }

    /// <summary>
    /// Reads the save file, or makes a new player's state from the data when there is none: the
    /// first vehicle owned and current, the first region and its first platform open and current,
    /// StartingStarCount stars.
    /// </summary>
    private void LoadData()
    {
        if (File.Exists(SaveFilePath))
        {
            _data = JsonConvert.DeserializeObject<UserSaveData>(File.ReadAllText(SaveFilePath));
            // A mart whose rewards were all picked closes, as leaving it closes it.
            if (IsPickedDeliveryReward() && CalculateDeliveryRewardRemainCount() == 0)
            {
                ClearDeliveryRewards();
            }
            return;
        }

        _data = new UserSaveData();
        _data.UUID = Guid.NewGuid().ToString("N");
        _data.UserName = string.Empty;
        _data.StarCount = StartingStarCount;
        _data.CurrentVehicleKey = _vehicleKeys[0];
        _data.OwnedVehicles.Add(_vehicleKeys[0]);
        foreach (string key in _platformKeys)
        {
            _data.Platforms[key] = new PlatformInfo();
        }
        foreach (string key in _regionKeys)
        {
            _data.Regions[key] = new RegionInfo();
        }
        foreach (Rarity rarity in Enum.GetValues(typeof(Rarity)))
        {
            _data.VehicleShopWeights[rarity] = VehicleShopBaseWeights[(int)rarity - 1];
        }
        RegionInfo region = new RegionInfo();
        region.Unlocked = true;
        _data.CurrentRegionKey = _regionKeys[0];
        _data.Regions[_regionKeys[0]] = region;
        PlatformInfo platform = new PlatformInfo();
        platform.Unlocked = true;
        _data.CurrentPlatformKey = GetRegionData(_regionKeys[0]).platform_id_1;
        _data.Platforms[_data.CurrentPlatformKey] = platform;
        SaveData();
    }

    /// <summary>
    /// Writes the player's state to the save file.
    /// </summary>
    public void SaveData()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SaveFilePath, JsonConvert.SerializeObject(_data, Formatting.Indented));
    }

    //---------------------------------------------------------------------------------------------------
    // Game start and return
    //---------------------------------------------------------------------------------------------------
    /// <summary>
    /// Starts a game on the current platform (the Game Start Button): false when the region's
    /// entrance fee can't be paid, the current vehicle is neither owned nor rented, or a start, a
    /// return or a payout is running.
    /// </summary>
    public bool StartGame()
    {
        int fee = GetRegionData(CurrentRegionKey).entrance_fee;
        string vehicle = _data.CurrentVehicleKey;
        bool usable = IsOwnedVehicle(vehicle) || vehicle == GetRentalShopVehicleKey(RentedSlotIndex);
        if (IsGameStartProgress || IsReturnToLobbyProgress || IsRedeemProgress || StarCount < fee || !usable)
        {
            return false;
        }
        UpdateStar(-fee, true);
        StartCoroutine(GameStartProcess());
        return true;
    }

    private IEnumerator GameStartProcess()
    {
        IsGameStartProgress = true;
        SendGameStartEvent(EvntGameStartProcess.PhaseType.Start);
        yield return new WaitForSeconds(0.5f);
        Phase = GamePhaseType.InGame;
        SendGameStartEvent(EvntGameStartProcess.PhaseType.Done);
        IsGameStartProgress = false;
    }

    private void SendGameStartEvent(EvntGameStartProcess.PhaseType phase)
    {
        EvntGameStartProcess e = EventManager.Instance.GetEvent<EvntGameStartProcess>();
        e.Phase = phase;
        EventManager.Instance.QueueEvent(e);
    }

    /// <summary>
    /// Ends the game and goes back to the lobby; the payout runs on through the lobby's 2.5 s
    /// fade-out after the return, and EvntGameEndRedeemProcess says it is done.
    /// </summary>
    public void ReturnToLobby()
    {
        StartCoroutine(ReturnToLobbyProcess());
    }

    private IEnumerator ReturnToLobbyProcess()
    {
        IsReturnToLobbyProgress = true;
        IsRedeemProgress = true;
        SendReturnToLobbyEvent(EvntGameReturnToLobbyProcess.PhaseType.Start);
        yield return new WaitForSeconds(0.5f);
        Phase = GamePhaseType.Lobby;
        SendReturnToLobbyEvent(EvntGameReturnToLobbyProcess.PhaseType.Done);
        IsReturnToLobbyProgress = false;
        yield return new WaitForSeconds(2.5f);
        IsRedeemProgress = false;
        EventManager.Instance.QueueEvent(EventManager.Instance.GetEvent<EvntGameEndRedeemProcess>());
    }

    private void SendReturnToLobbyEvent(EvntGameReturnToLobbyProcess.PhaseType phase)
    {
        EvntGameReturnToLobbyProcess e = EventManager.Instance.GetEvent<EvntGameReturnToLobbyProcess>();
        e.Phase = phase;
        EventManager.Instance.QueueEvent(e);
    }

    //---------------------------------------------------------------------------------------------------
    // Wallet and products
    //---------------------------------------------------------------------------------------------------
    /// <summary>
    /// Adds stars (a negative count takes them); in a game they also count for the platform.
    /// </summary>
    public void UpdateStar(int count, bool save)
    {
        _data.StarCount = Mathf.Max(0, _data.StarCount + count);
        if (Phase == GamePhaseType.InGame && count > 0)
        {
            PlatformInfo info = _data.Platforms[CurrentPlatformKey];
            info.TotalStarCount += count;
            _data.Platforms[CurrentPlatformKey] = info;
        }
        if (save)
        {
            SaveData();
        }
    }

    /// <summary>
    /// Adds likes; in a game they also count for the platform.
    /// </summary>
    public void UpdateLike(int count, bool save)
    {
        _data.LikeCount = Mathf.Max(0, _data.LikeCount + count);
        if (Phase == GamePhaseType.InGame && count > 0)
        {
            PlatformInfo info = _data.Platforms[CurrentPlatformKey];
            info.TotalLikeCount += count;
            _data.Platforms[CurrentPlatformKey] = info;
        }
        if (save)
        {
            SaveData();
        }
    }

    /// <summary>
    /// A paid pack: its stars (category Normal) or likes granted, and no more ads if it says so.
    /// </summary>
    public void ProcessPurchasedProduct(string productId)
    {
        GDEInAppPurchaseData product = FindProduct(productId);
        if (product == null)
        {
            return;
        }
        if ((Category)product.category == Category.Normal)
        {
            _data.StarCount += product.count + product.bonus_count;
        }
        else
        {
            _data.LikeCount += product.count + product.bonus_count;
        }
        _data.NoAds |= product.no_ads;
        SaveData();
    }

    /// <summary>
    /// A pack priced in stars: false with too few stars, else the stars are taken and it is granted.
    /// </summary>
    public bool BuyProductByStar(string productId)
    {
        GDEInAppPurchaseData product = FindProduct(productId);
        if (product == null || StarCount < product.price)
        {
            return false;
        }
        _data.StarCount -= product.price;
        ProcessPurchasedProduct(productId);
        return true;
    }

    public GDEInAppPurchaseData FindProduct(string productId)
    {
        List<string> keys;
        GDEDataManager.GetAllDataKeysBySchema("InAppPurchase", out keys);
        foreach (string key in keys)
        {
            GDEInAppPurchaseData product = new GDEInAppPurchaseData(key);
            if (product.id == productId)
            {
                return product;
            }
        }
        return null;
    }

    //---------------------------------------------------------------------------------------------------
    // Vehicles and brands
    //---------------------------------------------------------------------------------------------------
    public bool GetVehicleData(string vehicleKey, out GDEVehicleData data)
    {
        data = new GDEVehicleData(vehicleKey);
        return data.Key.Length > 0;
    }

    public bool IsOwnedVehicle(string vehicleKey)
    {
        return _data.OwnedVehicles.Contains(vehicleKey);
    }

    public bool IsBrandNewVehicle(string vehicleKey)
    {
        return _data.BrandNewVehicles.Contains(vehicleKey);
    }

    /// <summary>
    /// The vehicle was seen: it loses its "new" mark.
    /// </summary>
    public void RequestMarkVehicleTouched(string vehicleKey)
    {
        if (_data.BrandNewVehicles.Remove(vehicleKey))
        {
            SaveData();
        }
    }

    /// <summary>
    /// The garage's shown vehicle becomes the current vehicle.
    /// </summary>
    public void SelectVehicle(string vehicleKey)
    {
        _data.CurrentVehicleKey = vehicleKey;
        SaveData();
    }

    /// <summary>
    /// The brand's vehicles, in data order.
    /// </summary>
    public List<GDEVehicleData> GetBrandVehicles(string brandKey)
    {
        List<GDEVehicleData> vehicles = new List<GDEVehicleData>();
        foreach (string key in _vehicleKeys)
        {
            GDEVehicleData data = new GDEVehicleData(key);
            if (data.brand == brandKey)
            {
                vehicles.Add(data);
            }
        }
        return vehicles;
    }

    /// <summary>
    /// How many of the brand's vehicles are owned, of how many.
    /// </summary>
    public bool GetBrandProgress(string brandKey, out int count, out int total)
    {
        List<GDEVehicleData> vehicles = GetBrandVehicles(brandKey);
        total = vehicles.Count;
        count = vehicles.FindAll(v => IsOwnedVehicle(v.Key)).Count;
        return total > 0;
    }

    public bool IsExistBrandNewVehicle(string brandKey)
    {
        return GetBrandVehicles(brandKey).Exists(v => IsBrandNewVehicle(v.Key));
    }

    /// <summary>
    /// The rental shop's slots are the vehicles in data order; null past the last.
    /// </summary>
    public string GetRentalShopVehicleKey(int slotIndex)
    {
        return slotIndex >= 0 && slotIndex < _vehicleKeys.Count ? _vehicleKeys[slotIndex] : null;
    }

    public bool IsExistRentalVehicleInBrand(string brandKey)
    {
        string key = GetRentalShopVehicleKey(RentedSlotIndex);
        return key != null && new GDEVehicleData(key).brand == brandKey;
    }

    /// <summary>
    /// Star price of a vehicle, by its rarity.
    /// </summary>
    public int GetVehiclePrice(string vehicleKey)
    {
        return VehiclePrices[Mathf.Clamp(new GDEVehicleData(vehicleKey).rarity, 1, VehiclePrices.Length) - 1];
    }

    /// <summary>
    /// Buys the current vehicle with stars: false with too few stars.
    /// </summary>
    public bool BuyCurrentVehicle()
    {
        string key = _data.CurrentVehicleKey;
        if (IsOwnedVehicle(key))
        {
            return true;
        }
        int price = GetVehiclePrice(key);
        if (StarCount < price)
        {
            return false;
        }
        _data.StarCount -= price;
        AcquireVehicle(key);
        SaveData();
        return true;
    }

    /// <summary>
    /// The vehicle becomes owned (and new, not seen yet) and the current vehicle;
    /// EvntLobbyAcquiredVehicle is queued.
    /// </summary>
    private void AcquireVehicle(string vehicleKey)
    {
        _data.CurrentVehicleKey = vehicleKey;
        if (!IsOwnedVehicle(vehicleKey))
        {
            _data.OwnedVehicles.Add(vehicleKey);
            _data.BrandNewVehicles.Add(vehicleKey);
        }
        EvntLobbyAcquiredVehicle e = EventManager.Instance.GetEvent<EvntLobbyAcquiredVehicle>();
        e.BrandKey = new GDEVehicleData(vehicleKey).brand;
        EventManager.Instance.QueueEvent(e);
    }

    //---------------------------------------------------------------------------------------------------
    // Studio equipment
    //---------------------------------------------------------------------------------------------------
    public GDEStudioEquipmentData GetSEQData(string seqKey)
    {
        return new GDEStudioEquipmentData(seqKey);
    }

    /// <summary>
    /// The equipment of a category, in data order.
    /// </summary>
    public List<GDEStudioEquipmentData> GetSEQList(StudioEquipmentType type)
    {
        List<GDEStudioEquipmentData> list = new List<GDEStudioEquipmentData>();
        foreach (string key in _seqKeys)
        {
            GDEStudioEquipmentData data = new GDEStudioEquipmentData(key);
            if (data.type == (int)type)
            {
                list.Add(data);
            }
        }
        return list;
    }

    public bool IsOwnedSEQ(string seqKey)
    {
        return _data.OwnedSEQs.Contains(seqKey);
    }

    public bool IsBrandNewSEQ(string seqKey)
    {
        return _data.BrandNewSEQs.Contains(seqKey);
    }

    public bool IsExistBrandNewSEQ(StudioEquipmentType type)
    {
        return GetSEQList(type).Exists(s => IsBrandNewSEQ(s.Key));
    }

    public int CalculateTotalBrandNewSEQCount()
    {
        return _data.BrandNewSEQs.Count;
    }

    /// <summary>
    /// The category's new equipment was seen.
    /// </summary>
    public void MarkSEQCategoryTouched(StudioEquipmentType type)
    {
        foreach (GDEStudioEquipmentData data in GetSEQList(type))
        {
            _data.BrandNewSEQs.Remove(data.Key);
        }
        SaveData();
    }

    private void AcquireSEQ(string seqKey)
    {
        if (!IsOwnedSEQ(seqKey))
        {
            _data.OwnedSEQs.Add(seqKey);
            _data.BrandNewSEQs.Add(seqKey);
        }
    }

    //---------------------------------------------------------------------------------------------------
    // Platforms and regions
    //---------------------------------------------------------------------------------------------------
    public GDEPlatformData GetPlatformData(string platformKey)
    {
        return new GDEPlatformData(platformKey);
    }

    public GDEPlatformData GetCurrentPlatformData()
    {
        return GetPlatformData(CurrentPlatformKey);
    }

    public bool GetPlatformInfo(string platformKey, out PlatformInfo info)
    {
        info = new PlatformInfo();
        return platformKey != null && _data.Platforms.TryGetValue(platformKey, out info);
    }

    public bool GetCurrentPlatformInfo(out PlatformInfo info)
    {
        return GetPlatformInfo(CurrentPlatformKey, out info);
    }

    public bool IsExistBrandNewPlatform()
    {
        return _data.BrandNewPlatforms.Count > 0;
    }

    public GDERegionData GetRegionData(string regionKey)
    {
        return new GDERegionData(regionKey);
    }

    public bool GetRegionInfo(string regionKey, out RegionInfo info)
    {
        info = new RegionInfo();
        return regionKey != null && _data.Regions.TryGetValue(regionKey, out info);
    }

    /// <summary>
    /// The region the platform belongs to; null when none lists it.
    /// </summary>
    public string GetRegionKey(string platformKey)
    {
        foreach (string key in _regionKeys)
        {
            if (GetRegionPlatformKeys(key).Contains(platformKey))
            {
                return key;
            }
        }
        return null;
    }

    private List<string> GetRegionPlatformKeys(string regionKey)
    {
        GDERegionData data = GetRegionData(regionKey);
        List<string> keys = new List<string>();
        foreach (string key in new string[] { data.platform_id_1, data.platform_id_2, data.platform_id_3, data.platform_id_4, data.platform_id_5 })
        {
            if (!string.IsNullOrEmpty(key))
            {
                keys.Add(key);
            }
        }
        return keys;
    }

    /// <summary>
    /// The action progress condition lit on the platform for the category (1..3), as the data gives it.
    /// </summary>
    public int GetActionCategoryCondition(string platformKey, ActionCategory category)
    {
        GDEPlatformData data = GetPlatformData(platformKey);
        switch (category)
        {
            case ActionCategory.Attention:
                return data.condition_attention;
            case ActionCategory.Devastator:
                return data.condition_devastator;
            case ActionCategory.Criminal:
                return data.condition_criminal;
            default:
                return 0;
        }
    }

    /// <summary>
    /// The platform's commission (percent), less the player's Commission_Decrement.
    /// </summary>
    public float CalculatePlatformCommission()
    {
        return Mathf.Max(0f, GetCurrentPlatformData().commission - GetUserStatus(UserStatusType.Commission_Decrement));
    }

    /// <summary>
    /// A game ended on the current platform with its viewers: they add to the platform's totals,
    /// its rewards whose threshold is reached are granted and the moving mart progresses. Saved.
    /// Regions whose conditions are met open when the picker next shows a platform.
    /// </summary>
    public void ProcessPlatformProgress(int viewers)
    {
        PlatformInfo info;
        if (!GetCurrentPlatformInfo(out info))
        {
            return;
        }
        GDEPlatformData data = GetCurrentPlatformData();
        info.TotalViewer += viewers;
        info.ViewerRecord = Mathf.Max(info.ViewerRecord, viewers);
        info.AchieveReward1 = ProgressReward(info.TotalViewer, info.AchieveReward1, data.reward_1_category, data.reward_1_threshold, data.reward_1_int, data.reward_1_string);
        info.AchieveReward2 = ProgressReward(info.TotalViewer, info.AchieveReward2, data.reward_2_category, data.reward_2_threshold, data.reward_2_int, data.reward_2_string);
        info.AchieveReward3 = ProgressReward(info.TotalViewer, info.AchieveReward3, data.reward_3_category, data.reward_3_threshold, data.reward_3_int, data.reward_3_string);
        info.AchieveReward4 = ProgressReward(info.TotalViewer, info.AchieveReward4, data.reward_4_category, data.reward_4_threshold, data.reward_4_int, data.reward_4_string);
        info.AchieveReward5 = ProgressReward(info.TotalViewer, info.AchieveReward5, data.reward_5_category, data.reward_5_threshold, data.reward_5_int, data.reward_5_string);
        info.AchieveReward6 = ProgressReward(info.TotalViewer, info.AchieveReward6, data.reward_6_category, data.reward_6_threshold, data.reward_6_int, data.reward_6_string);
        _data.Platforms[CurrentPlatformKey] = info;
        ProgressDelivery();
        SaveData();
    }

    /// <summary>
    /// A platform reward not achieved yet is granted once the platform's total viewers reach its
    /// threshold; whether it is achieved now.
    /// </summary>
    private bool ProgressReward(int totalViewer, bool achieved, int category, int threshold, int count, string key)
    {
        if (category <= 0 || achieved || totalViewer < threshold)
        {
            return achieved;
        }
        GrantReward(category, count, key);
        return true;
    }

    /// <summary>
    /// The new ranking of the current platform (1-based). Saved.
    /// </summary>
    public void UpdateCurrentPlatformRanking(int ranking)
    {
        PlatformInfo info;
        if (GetCurrentPlatformInfo(out info))
        {
            info.CurrentRanking = ranking;
            _data.Platforms[CurrentPlatformKey] = info;
            SaveData();
        }
    }

    /// <summary>
    /// Grants a platform's or region's reward, by RewardCategory.
    /// </summary>
    private void GrantReward(int category, int count, string key)
    {
        switch ((RewardCategory)category)
        {
            case RewardCategory.Vehicle:
                AcquireVehicle(key);
                break;
            case RewardCategory.Platform:
                UnlockPlatform(key);
                break;
            case RewardCategory.RewardCard:
                _data.StarCount += count;
                break;
            case RewardCategory.GiftBox:
                _data.LikeCount += count;
                break;
            case RewardCategory.StudioEquipment:
                AcquireSEQ(key);
                break;
        }
    }

    private void UnlockPlatform(string platformKey)
    {
        PlatformInfo info;
        if (GetPlatformInfo(platformKey, out info) && !info.Unlocked)
        {
            info.Unlocked = true;
            _data.Platforms[platformKey] = info;
            _data.BrandNewPlatforms.Add(platformKey);
        }
    }

    /// <summary>
    /// Opens the region: its first platform opens and its rewards are granted.
    /// </summary>
    private void UnlockRegion(string regionKey)
    {
        RegionInfo info = _data.Regions[regionKey];
        info.Unlocked = true;
        _data.Regions[regionKey] = info;
        GDERegionData data = GetRegionData(regionKey);
        UnlockPlatform(data.platform_id_1);
        GrantReward(data.reward_1_category, data.reward_1_int, data.reward_1_string);
        GrantReward(data.reward_2_category, data.reward_2_int, data.reward_2_string);
        GrantReward(data.reward_3_category, data.reward_3_int, data.reward_3_string);
    }

    /// <summary>
    /// Marks the conditions met of every locked region, opens those whose conditions are all met
    /// and queues EvntLobbyRegionActivationResult for each.
    /// </summary>
    private void UnlockRegionsByConditions()
    {
        foreach (string key in _regionKeys)
        {
            RegionInfo info = _data.Regions[key];
            if (info.Unlocked)
            {
                continue;
            }
            GDERegionData data = GetRegionData(key);
            info.AchieveCondition1 = IsConditionMet(data.unlock_condition1, data.unlock_condition1_int_1, data.unlock_condition1_string_1);
            info.AchieveCondition2 = IsConditionMet(data.unlock_condition2, data.unlock_condition2_int_1, data.unlock_condition2_string_1);
            info.AchieveCondition3 = IsConditionMet(data.unlock_condition3, data.unlock_condition3_int_1, data.unlock_condition3_string_1);
            _data.Regions[key] = info;
            if (info.AchieveCondition1 && info.AchieveCondition2 && info.AchieveCondition3)
            {
                UnlockRegion(key);
                EvntLobbyRegionActivationResult e = EventManager.Instance.GetEvent<EvntLobbyRegionActivationResult>();
                e.RegionKey = key;
                EventManager.Instance.QueueEvent(e);
            }
        }
    }

    private static bool IsConditionMet(int category, int target, string key)
    {
        return category <= 0 || GameLogicUtility.CalculateRegionUnlockConditionCount(category, target, key) >= target;
    }

    /// <summary>
    /// Chosen on the platform screen: the platform and its region become current.
    /// </summary>
    private void OnEvent(EvntLobbyPlatformActivate e)
    {
        _data.CurrentPlatformKey = e.PlatformKey;
        _data.CurrentRegionKey = GetRegionKey(e.PlatformKey);
        _data.BrandNewPlatforms.Remove(e.PlatformKey);
        SaveData();
    }

    /// <summary>
    /// A platform shown in the picker, so the picker is open and loaded: the regions whose
    /// conditions are met open now, and the picker moves to them. Saved.
    /// </summary>
    private void OnEvent(EvntLobbyPlatformSelect e)
    {
        UnlockRegionsByConditions();
        SaveData();
    }

    //---------------------------------------------------------------------------------------------------
    // Ranking
    //---------------------------------------------------------------------------------------------------
    /// <summary>
    /// An HTTP form POST; onText gets the answer's body, or an empty text when it failed.
    /// </summary>
    public void Post(string url, Dictionary<string, string> form, Action<string> onText)
    {
        StartCoroutine(PostProcess(url, form, onText));
    }

    private IEnumerator PostProcess(string url, Dictionary<string, string> form, Action<string> onText)
    {
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            yield return request.SendWebRequest();
            onText(request.error == null ? request.downloadHandler.text : "");
        }
    }

    //---------------------------------------------------------------------------------------------------
    // User statuses
    //---------------------------------------------------------------------------------------------------
    public float GetUserStatus(UserStatusType type)
    {
        return GetUserDefaultStatus(type) + GetUserAdditionalStatus(type);
    }

    /// <summary>
    /// The status the current vehicle's ability gives.
    /// </summary>
    public float GetUserDefaultStatus(UserStatusType type)
    {
        GDEVehicleData vehicle = CurrentVehicleData;
        return vehicle.ability_1_key == (int)type ? vehicle.ability_1_value : 0f;
    }

    /// <summary>
    /// The status the abilities of the owned studio equipment add.
    /// </summary>
    public float GetUserAdditionalStatus(UserStatusType type)
    {
        float value = 0f;
        foreach (string key in _data.OwnedSEQs)
        {
            GDEStudioEquipmentData data = GetSEQData(key);
            value += data.ability_1_key == (int)type ? data.ability_1_value : 0f;
            value += data.ability_2_key == (int)type ? data.ability_2_value : 0f;
        }
        return value;
    }

    //---------------------------------------------------------------------------------------------------
    // User behaviours and name
    //---------------------------------------------------------------------------------------------------
    public bool IsDoneUserBehaviour(UserBehaviourCheckType type)
    {
        return _data.DoneBehaviours.Contains(type);
    }

    /// <summary>
    /// Marks a tutorial or behaviour done. Saved.
    /// </summary>
    public void CompleteUserBehaviour(UserBehaviourCheckType type)
    {
        if (!IsDoneUserBehaviour(type))
        {
            _data.DoneBehaviours.Add(type);
        }
        SaveData();
    }

    /// <summary>
    /// Keeps the name the user chose; onEnd gets it on a later frame.
    /// </summary>
    public void RegisterInitialUserName(string name, Action<string> onEnd)
    {
        _data.UserName = name;
        CompleteUserBehaviour(UserBehaviourCheckType.RegisterUserName);
        StartCoroutine(NextFrameProcess(() => onEnd(name)));
    }

    public void MarkRegisteredUserName()
    {
        _data.RegisteredUserName = true;
        SaveData();
    }

    /// <summary>
    /// Registers the kept name again (its first registration was not answered).
    /// </summary>
    public void ReregisterUserName()
    {
        StartCoroutine(NextFrameProcess(MarkRegisteredUserName));
    }

    private IEnumerator NextFrameProcess(Action action)
    {
        yield return null;
        action();
    }

    //---------------------------------------------------------------------------------------------------
    // Moving mart (delivery)
    //---------------------------------------------------------------------------------------------------
    public int DeliveryProgress { get { return _data.DeliveryProgress; } }
    public bool IsOpenMovingMart { get { return _data.DeliveryProgress >= Globals.MaxDeliveryProgress; } }
    public bool UnveiledDeliveryRewards { get { return _data.UnveiledDeliveryRewards; } }
    public bool IsFreeOpenDelivery { get { return _data.FreeDeliveryCount > 0; } }
    public ReadOnlyCollection<DeliveryRewardInfo> DeliveryRewards { get { return _data.DeliveryRewards.AsReadOnly(); } }

    /// <summary>
    /// One step of the moving mart's progress; at the last it opens with a new set of rewards.
    /// </summary>
    public void ProgressDelivery()
    {
        if (IsOpenMovingMart)
        {
            return;
        }
        _data.DeliveryProgress++;
        if (IsOpenMovingMart)
        {
            CreateDeliveryRewards();
        }
        SendDeliveryProgressEvent();
        SaveData();
    }

    private void SendDeliveryProgressEvent()
    {
        EvntLobbyDeliveryProgress e = EventManager.Instance.GetEvent<EvntLobbyDeliveryProgress>();
        e.Progress = _data.DeliveryProgress;
        e.MaxProgress = Globals.MaxDeliveryProgress;
        EventManager.Instance.QueueEvent(e);
    }

    /// <summary>
    /// Draws the mart's rewards: one to MaxDeliveryVehicleCount vehicles the player lacks, the
    /// equipment of the open regions' sets the player lacks (two at most), then stars and likes.
    /// </summary>
    private void CreateDeliveryRewards()
    {
        List<DeliveryRewardInfo> rewards = _data.DeliveryRewards;
        rewards.Clear();
        List<string> vehicles = _vehicleKeys.FindAll(k => !IsOwnedVehicle(k));
        int vehicle_count = Mathf.Min(vehicles.Count, UnityEngine.Random.Range(1, Globals.MaxDeliveryVehicleCount + 1));
        for (int i = 0; i < vehicle_count; i++)
        {
            string key = vehicles[UnityEngine.Random.Range(0, vehicles.Count)];
            vehicles.Remove(key);
            rewards.Add(NewDeliveryReward(DeliveryRewardType.Vehicle, key, 0, new GDEVehicleData(key).rarity));
        }
        List<string> sets = new List<string>();
        foreach (string key in _regionKeys)
        {
            GDERegionData data = GetRegionData(key);
            if (_data.Regions[key].Unlocked)
            {
                sets.AddRange(new string[] { data.seq_unlock_1, data.seq_unlock_2, data.seq_unlock_3 });
            }
        }
        foreach (string key in _seqKeys)
        {
            GDEStudioEquipmentData data = GetSEQData(key);
            if (rewards.Count < vehicle_count + 2 && sets.Contains(data.set) && !IsOwnedSEQ(key))
            {
                rewards.Add(NewDeliveryReward(DeliveryRewardType.StudioEquipment, key, 0, data.rarity));
            }
        }
        while (rewards.Count < DeliveryRewardCount)
        {
            bool star = rewards.Count % 2 == 0;
            int count = UnityEngine.Random.Range(1, 4) * (star ? 100 : 500);
            rewards.Add(NewDeliveryReward(star ? DeliveryRewardType.Star : DeliveryRewardType.Like, null, count, 1));
        }
        _data.UnveiledDeliveryRewards = false;
    }

    private static DeliveryRewardInfo NewDeliveryReward(DeliveryRewardType type, string key, int count, int rarity)
    {
        DeliveryRewardInfo info = new DeliveryRewardInfo();
        info.RewardType = type;
        info.RewardDataKey = key;
        info.Count = count;
        info.Rarity = rarity >= (int)Rarity.Epic ? ItemRarityType.Unique : ItemRarityType.Normal;
        return info;
    }

    /// <summary>
    /// The rewards were shown (the unveil ended): the next visit redraws them at once.
    /// </summary>
    private void OnEvent(EvntLobbyDeliveryPhase e)
    {
        if (e.Phase == EvntLobbyDeliveryPhase.PhaseType.UnveilEnd && !_data.UnveiledDeliveryRewards)
        {
            _data.UnveiledDeliveryRewards = true;
            SaveData();
        }
    }

    public bool GetDeliveryRewardInfo(int index, out DeliveryRewardInfo info)
    {
        bool valid = index >= 0 && index < _data.DeliveryRewards.Count;
        info = valid ? _data.DeliveryRewards[index] : new DeliveryRewardInfo();
        return valid;
    }

    public bool IsPickedDeliveryReward()
    {
        return _data.DeliveryRewards.Exists(r => r.Picked);
    }

    public int CalculateDeliveryRewardRemainCount()
    {
        return _data.DeliveryRewards.FindAll(r => !r.Picked).Count;
    }

    /// <summary>
    /// Stars for the next box: none with a free open, else the base price times the boxes
    /// already opened plus one.
    /// </summary>
    public int GetDeliveryRewardPrice()
    {
        if (IsFreeOpenDelivery)
        {
            return 0;
        }
        return DeliveryBasePrice * (_data.DeliveryRewards.Count - CalculateDeliveryRewardRemainCount() + 1);
    }

    /// <summary>
    /// The watched ad gives one more free open.
    /// </summary>
    public void MarkRequestFreeDelivery()
    {
        _data.FreeDeliveryCount++;
        SaveData();
    }

    /// <summary>
    /// Pays for a box (a free open when there is one): false with too few stars.
    /// </summary>
    public bool RequestBuyDeliveryBox()
    {
        if (IsFreeOpenDelivery)
        {
            _data.FreeDeliveryCount--;
        }
        else if (StarCount >= GetDeliveryRewardPrice())
        {
            _data.StarCount -= GetDeliveryRewardPrice();
        }
        else
        {
            return false;
        }
        SaveData();
        return true;
    }

    /// <summary>
    /// Picks an unpicked reward at random and grants it; its index, or -1 when none is left.
    /// </summary>
    public int PickDeliveryReward()
    {
        List<int> slots = new List<int>();
        for (int i = 0; i < _data.DeliveryRewards.Count; i++)
        {
            if (!_data.DeliveryRewards[i].Picked)
            {
                slots.Add(i);
            }
        }
        if (slots.Count == 0)
        {
            return -1;
        }
        int index = slots[UnityEngine.Random.Range(0, slots.Count)];
        DeliveryRewardInfo info = _data.DeliveryRewards[index];
        info.Picked = true;
        _data.DeliveryRewards[index] = info;
        switch (info.RewardType)
        {
            case DeliveryRewardType.Vehicle:
                AcquireVehicle(info.RewardDataKey);
                break;
            case DeliveryRewardType.StudioEquipment:
                AcquireSEQ(info.RewardDataKey);
                break;
            case DeliveryRewardType.Star:
                _data.StarCount += info.Count;
                break;
            case DeliveryRewardType.Like:
                _data.LikeCount += info.Count;
                break;
        }
        SaveData();
        return index;
    }

    /// <summary>
    /// Closes the moving mart: its rewards go and its progress starts again.
    /// </summary>
    public void ClearDeliveryRewards()
    {
        _data.DeliveryRewards.Clear();
        _data.DeliveryProgress = 0;
        _data.UnveiledDeliveryRewards = false;
        SendDeliveryProgressEvent();
        SaveData();
    }

    //---------------------------------------------------------------------------------------------------
    // Vehicle shop
    //---------------------------------------------------------------------------------------------------
    public int GetVehicleShopWeight(Rarity rarity)
    {
        return _data.VehicleShopWeights[rarity];
    }

    public int CalculateVehicleShopTotalWeight()
    {
        int total = 0;
        foreach (int weight in _data.VehicleShopWeights.Values)
        {
            total += weight;
        }
        return total;
    }

    /// <summary>
    /// Pays for a box: free while the free draw is not used, else Globals.VehicleShopPrice stars;
    /// false with too few stars.
    /// </summary>
    public bool RequestBuyVehicleBox()
    {
        if (!IsDoneUserBehaviour(UserBehaviourCheckType.VehicleShop_FreeDraw))
        {
            return true;
        }
        if (StarCount < Globals.VehicleShopPrice)
        {
            return false;
        }
        UpdateStar(-Globals.VehicleShopPrice, true);
        return true;
    }

    /// <summary>
    /// Draws a rarity by weight, then one of its vehicles: it is granted and becomes
    /// PickedVehicleData. The drawn rarity's weight goes back to its base and the others grow by a
    /// tenth of theirs. Saved.
    /// </summary>
    public GDEVehicleData RandomPickForVehicleShop(bool free)
    {
        // While any vehicle is not yet owned, a rarity is drawn again until it gives one.
        bool owned_all = _vehicleKeys.TrueForAll(IsOwnedVehicle);
        Rarity picked;
        List<string> keys;
        do
        {
            int roll = UnityEngine.Random.Range(0, CalculateVehicleShopTotalWeight());
            picked = Rarity.Common;
            foreach (Rarity rarity in Enum.GetValues(typeof(Rarity)))
            {
                picked = rarity;
                roll -= GetVehicleShopWeight(rarity);
                if (roll < 0)
                {
                    break;
                }
            }
            keys = _vehicleKeys.FindAll(k => new GDEVehicleData(k).rarity == (int)picked && (owned_all || !IsOwnedVehicle(k)));
        }
        while (keys.Count == 0 && !owned_all);
        if (keys.Count == 0)
        {
            return null;
        }
        PickedVehicleData = new GDEVehicleData(keys[UnityEngine.Random.Range(0, keys.Count)]);
        if (free && !IsDoneUserBehaviour(UserBehaviourCheckType.VehicleShop_FreeDraw))
        {
            _data.DoneBehaviours.Add(UserBehaviourCheckType.VehicleShop_FreeDraw);
        }
        foreach (Rarity rarity in Enum.GetValues(typeof(Rarity)))
        {
            int base_weight = VehicleShopBaseWeights[(int)rarity - 1];
            _data.VehicleShopWeights[rarity] = rarity == picked ? base_weight : GetVehicleShopWeight(rarity) + Mathf.Max(1, base_weight / 10);
        }
        AcquireVehicle(PickedVehicleData.Key);
        SaveData();
        return PickedVehicleData;
    }

    //---------------------------------------------------------------------------------------------------
    // Daily mission
    //---------------------------------------------------------------------------------------------------
    /// <summary>
    /// Today's mission (category 1..3); a new day draws a new one and queues
    /// EvntLobbyDailyMissionCreated.
    /// </summary>
    public DailyMissionInfo GetDailyMissionInfo()
    {
        string today = DateTime.Now.ToString("yyyy-MM-dd");
        if (_data.MissionDate != today)
        {
            _data.MissionDate = today;
            _data.DailyMission.Category = UnityEngine.Random.Range(1, 4);
            _data.DailyMission.Complete = false;
            SaveData();
            EventManager.Instance.QueueEvent(EventManager.Instance.GetEvent<EvntLobbyDailyMissionCreated>());
        }
        return _data.DailyMission;
    }

    /// <summary>
    /// The category reached its top level in a game: today's mission of the category (its
    /// number less one) is complete. Saved once.
    /// </summary>
    public void CompleteDailyMission(ActionCategory category)
    {
        DailyMissionInfo info = GetDailyMissionInfo();
        if (info.Category == (int)category + 1 && !info.Complete)
        {
            _data.DailyMission.Complete = true;
            SaveData();
        }
    }

    //---------------------------------------------------------------------------------------------------
    // Options
    //---------------------------------------------------------------------------------------------------
    /// <summary>
    /// The control type: 1 = touch, 2 = joystick. Saved.
    /// </summary>
    public void SaveControlOption(int type)
    {
        _data.ControlOptionType = type;
        SaveData();
    }

    public void SaveBGMOption(bool muted)
    {
        _data.BGMMuted = muted;
        SaveData();
    }

    public void SaveSFXOption(bool muted)
    {
        _data.SFXMuted = muted;
        SaveData();
    }

    //---------------------------------------------------------------------------------------------------
    // Ads, achievements, analytics
    //---------------------------------------------------------------------------------------------------
    /// <summary>
    /// Shows a rewarded ad; onResult gets how it ended.
    /// </summary>
    public void ShowRewardAd(Action<ShowResult> onResult)
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = onResult;
        Advertisement.Show("rewardedVideo", options);
    }

    /// <summary>
    /// After a game's result: an interstitial ad, unless the player bought no ads.
    /// </summary>
    public void ProcessResultAd()
    {
        if (!NoAds && Advertisement.IsReady("video"))
        {
            Advertisement.Show("video", new ShowOptions());
        }
    }

    /// <summary>
    /// A completed achievement, reported to the platform; the outcome is ignored.
    /// </summary>
    public void CompleteAchievement(string achievementId)
    {
        Social.ReportProgress(achievementId, 100.0, success => { });
    }

    public void LoadAchievements()
    {
        Social.LoadAchievements(achievements => Debug.Log("Achievements loaded: " + achievements.Length));
    }

    /// <summary>
    /// An analytics event sent to AdBrix when a new player registers a name.
    /// </summary>
    public void SendAdBrixNewUserSession(string sessionName)
    {
        AdBrix.Analytics.FirstTimeExperience(sessionName);
    }
}
