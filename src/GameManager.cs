using DarkTonic.MasterAudio;
using System.Collections;
using Common;
using GameDataEditor;
using UnityEngine;

/// <summary>
/// One game session. EvntGameStartProcess{Done} starts it: the countdown
/// (EvntGameInGameReadyProcess), then play. Viewers grow by ViewerIncrement a second up to the
/// platform's maximum, and the rate grows every ViewerIncrementInterval seconds; stars come from
/// viewer gifts, map items, action progress levels and kills during the skill; likes from
/// destroyed city objects. The player's vehicle takes trap, explosion and crash damage; the first
/// death offers a revival, the second ends the game. EvntGameReturnToLobbyProcess{Done} clears it.
/// </summary>
public class GameManager : MonoBehaviour
{
    // Inspector
    public VehicleController PlayerVehicle;
    public float ReadyDuration = 5.0f;
    public float ViewerIncrementInterval = 10.0f;
    public float ViewerGiftInterval = 5.0f;         // a viewer gift every 5 s: 1 star a 100 viewers
    public float ActionPointsPerLevel = 5.0f;
    public int ActionLevelUpReward = 10;            // stars, times the new level
    public int SkillKillReward = 10;                // stars for a kill while the skill is active
    public float EffectDuration = 2.0f;             // seconds before an effect goes back to the pool
    public int MaxActionLevel = 6;                  // the top level of each action category
    public float RevivalInvincibleDuration = 3.0f;  // no damage for this long after a revival
    public float SkillRegeneration = 0.05f;         // skill uses a second, before Vehicle_Skill_Regeneration

    private bool _isPlaying = false;
    private bool _gameOver = false;
    private bool _revived = false;
    private bool _invincible = false;
    private float _gameTime = 0.0f;

    private int _maxViewerCount = 0;
    private float _viewerCount = 0.0f;
    private float _viewerIncrement = 0.0f;
    private float _viewerIncrementTime = 0.0f;
    private float _viewerGiftTime = 0.0f;

    private int _starIncomeActionProgress = 0;
    private int _starIncomeMapItem = 0;
    private int _starIncomeViewer = 0;
    private int _starIncomeSkill = 0;
    private int _likeCount = 0;

    private float[] _actionPoints = new float[3];

    private int _maxHealth = 0;
    private float _health = 0.0f;

    private int _skillCount = 0;
    private bool _skillActivated = false;
    private float _skillRegeneration = 0.0f;

    //////////////////////////////////////////////////////////////////////////
    private static GameManager _instance = null;
    public static GameManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GameManager)) as GameManager;
            }
            return _instance;
        }
    }

    public bool IsPlaying { get { return _isPlaying; } }
    public bool GameOver { get { return _gameOver; } }
    public float GameTime { get { return _gameTime; } }
    public VehicleController VehicleController { get { return PlayerVehicle; } }
    public int CurrentViewerCount { get { return Mathf.FloorToInt(_viewerCount); } }
    public float ViewerIncrement { get { return _viewerIncrement; } }
    public int CurrentStarCount { get { return _starIncomeActionProgress + _starIncomeMapItem + _starIncomeViewer + _starIncomeSkill; } }
    public int CurrentLikeCount { get { return _likeCount; } }
    public int StarIncomeActionProgress { get { return _starIncomeActionProgress; } }
    public int StarIncomeMapItem { get { return _starIncomeMapItem; } }
    public int StarIncomeViewer { get { return _starIncomeViewer; } }
    public int StarIncomeSkill { get { return _starIncomeSkill; } }
    public int CrimeLevel { get { return Mathf.Min(MaxActionLevel, GetActionLevel(ActionCategory.Criminal)); } }

    private void Start()
    {
        EventManager events = EventManager.Instance;
        events.AddListener<EvntGameStartProcess>(OnEvent);
        events.AddListener<EvntGameReturnToLobbyProcess>(OnEvent);
        events.AddListener<EvntGamePause>(OnEvent);
        events.AddListener<EvntGameResume>(OnEvent);
        events.AddListener<EvntGameRevivalProcess>(OnEvent);
        events.AddListener<EvntGameTrapDamage>(OnEvent);
        events.AddListener<EvntGameExplosion>(OnEvent);
        events.AddListener<EvntVehicleCrash>(OnEvent);
        events.AddListener<EvntInputBasciWeapon>(OnEvent);
        events.AddListener<EvntGameObtainViewerParticle>(OnEvent);
        events.AddListener<EvntGameGetMapItem>(OnEvent);
        events.AddListener<EvntGameDestroyCityObject>(OnEvent);
    }

    private void Update()
    {
        if (!_isPlaying)
        {
            return;
        }
        _gameTime += Time.deltaTime;
        UpdateViewers();
        UpdateViewerGift();
        UpdateRegeneration();
    }

    //---------------------------------------------------------------------------------------------------
    // Session
    //---------------------------------------------------------------------------------------------------
    private void StartSession()
    {
        CoreManager core = CoreManager.Instance;
        GDEPlatformData platform = core.GetCurrentPlatformData();
        GDEVehicleData vehicle = core.CurrentVehicleData;

        ClearSession();
        _maxViewerCount = platform.max_viewer + Mathf.FloorToInt(core.GetUserStatus(UserStatusType.Viewer_Max_Count));
        _viewerCount = Mathf.Min(_maxViewerCount, core.GetUserStatus(UserStatusType.Viewer_Initial_Count));
        _viewerIncrement = core.GetUserStatus(UserStatusType.Viewer_Initial_Increment);
        _maxHealth = vehicle.max_health + Mathf.FloorToInt(core.GetUserStatus(UserStatusType.Vehicle_HP_Max_Increment));
        _health = _maxHealth;
        _skillCount = vehicle.has_skill ? GameLogicUtility.CalculateMaxSkillCount() : 0;

        if (PlayerVehicle != null)
        {
            PlayerVehicle.MaxHealth = _maxHealth;
        }
        StartCoroutine("ReadyProcess");
    }

    private void ClearSession()
    {
        StopCoroutine("ReadyProcess");
        StopCoroutine("SkillProcess");
        StopCoroutine("InvincibleProcess");
        Time.timeScale = 1.0f;
        _invincible = false;
        _isPlaying = false;
        _gameOver = false;
        _revived = false;
        _gameTime = 0.0f;
        _viewerCount = 0.0f;
        _viewerIncrement = 0.0f;
        _viewerIncrementTime = 0.0f;
        _viewerGiftTime = 0.0f;
        _starIncomeActionProgress = 0;
        _starIncomeMapItem = 0;
        _starIncomeViewer = 0;
        _starIncomeSkill = 0;
        _likeCount = 0;
        _actionPoints = new float[3];
        _skillActivated = false;
        _skillRegeneration = 0.0f;
    }

    /// <summary>
    /// The countdown: InProgress each frame with the seconds left (ReadyDuration..0), then End
    /// and play. The vehicle and its health go out a frame in, once the HUD shown with the game
    /// has started.
    /// </summary>
    private IEnumerator ReadyProcess()
    {
        yield return null;
        if (PlayerVehicle != null)
        {
            EvntGameSelectVehicle select = EventManager.Instance.GetEvent<EvntGameSelectVehicle>();
            select.Vehicle = PlayerVehicle.gameObject;
            EventManager.Instance.QueueEvent(select);
        }
        SendHealthEvent(0);
        float remain = ReadyDuration;
        while (remain > 0.0f)
        {
            SendReadyEvent(EvntGameInGameReadyProcess.PhaseType.InProgress, remain);
            yield return null;
            remain -= Time.deltaTime;
        }
        SendReadyEvent(EvntGameInGameReadyProcess.PhaseType.End, 0.0f);
        _isPlaying = true;
    }

    /// <summary>
    /// Ends the game at once (the pause menu's retire): game over without a revival.
    /// </summary>
    public void RequestGameOverImmediately()
    {
        if (_gameOver)
        {
            return;
        }
        StopCoroutine("ReadyProcess");
        _isPlaying = false;
        _gameOver = true;
        EventManager.Instance.QueueEvent(EventManager.Instance.GetEvent<EvntGameOver>());
    }

    //---------------------------------------------------------------------------------------------------
    // Viewers and money
    //---------------------------------------------------------------------------------------------------
    /// <summary>
    /// Viewers grow by ViewerIncrement a second up to the maximum; every ViewerIncrementInterval
    /// seconds the rate grows by the platform's viewer_increment plus Viewer_Base_Increment.
    /// </summary>
    private void UpdateViewers()
    {
        _viewerIncrementTime += Time.deltaTime;
        if (_viewerIncrementTime >= ViewerIncrementInterval)
        {
            _viewerIncrementTime -= ViewerIncrementInterval;
            float variation = CoreManager.Instance.GetCurrentPlatformData().viewer_increment + CoreManager.Instance.GetUserStatus(UserStatusType.Viewer_Base_Increment);
            _viewerIncrement += variation;

            EvntGameUpdateViewerIncrement e = EventManager.Instance.GetEvent<EvntGameUpdateViewerIncrement>();
            e.Variation = variation;
            e.TotalIncrement = _viewerIncrement;
            EventManager.Instance.QueueEvent(e);
        }
        AddViewers(_viewerIncrement * Time.deltaTime);
    }

    private void AddViewers(float amount)
    {
        int before = CurrentViewerCount;
        _viewerCount = Mathf.Clamp(_viewerCount + amount, 0.0f, _maxViewerCount);
        int variation = CurrentViewerCount - before;
        if (variation != 0)
        {
            EvntGameUpdateViewer e = EventManager.Instance.GetEvent<EvntGameUpdateViewer>();
            e.Variation = variation;
            EventManager.Instance.QueueEvent(e);
        }
    }

    /// <summary>
    /// Every ViewerGiftInterval seconds a viewer gives a star for each 100 viewers (none below
    /// 100): a chat in the ticker and coins from the vehicle.
    /// </summary>
    private void UpdateViewerGift()
    {
        _viewerGiftTime += Time.deltaTime;
        if (_viewerGiftTime < ViewerGiftInterval)
        {
            return;
        }
        _viewerGiftTime -= ViewerGiftInterval;
        int stars = CurrentViewerCount / 100;
        if (stars <= 0)
        {
            return;
        }
        _starIncomeViewer += stars;

        EvntGameStarChat chat = EventManager.Instance.GetEvent<EvntGameStarChat>();
        chat.IconIndex = Random.Range(0, 3);
        chat.Count = stars;
        EventManager.Instance.QueueEvent(chat);
        SendMoneyEvent(MoneyType.Star, stars, GetVehiclePosition());
    }

    private void SendMoneyEvent(MoneyType type, int amount, Vector3 position)
    {
        EvntGameObtainMoney e = EventManager.Instance.GetEvent<EvntGameObtainMoney>();
        e.Amount = amount;
        e.Type = type;
        e.Source = EvntGameObtainMoney.LocationType.World;
        e.Location3D = position;
        EventManager.Instance.QueueEvent(e);
    }

    //---------------------------------------------------------------------------------------------------
    // Action progress
    //---------------------------------------------------------------------------------------------------
    /// <summary>
    /// The category's level in this game; false when no game is running.
    /// </summary>
    public bool GetActionProgress(ActionCategory category, out ActionProgressInfo info)
    {
        info = new ActionProgressInfo();
        info.Level = GetActionLevel(category);
        return _isPlaying || _gameOver;
    }

    private int GetActionLevel(ActionCategory category)
    {
        return Mathf.FloorToInt(_actionPoints[(int)category] / ActionPointsPerLevel);
    }

    /// <summary>
    /// Points of an action category, raised by AP_Positive_Increment (%). Each new level pays
    /// ActionLevelUpReward times the level in stars, raised by AP_LevelUp_Reward_Increment (%).
    /// Reaching MaxActionLevel completes today's mission of the category.
    /// </summary>
    private void AddActionPoint(ActionCategory category, float points)
    {
        if (!_isPlaying)
        {
            return;
        }
        CoreManager core = CoreManager.Instance;
        int before = GetActionLevel(category);
        _actionPoints[(int)category] += points * (1.0f + core.GetUserStatus(UserStatusType.AP_Positive_Increment) / 100.0f);
        int reward = 0;
        for (int level = before + 1; level <= GetActionLevel(category); level++)
        {
            reward += Mathf.FloorToInt(ActionLevelUpReward * level * (1.0f + core.GetUserStatus(UserStatusType.AP_LevelUp_Reward_Increment) / 100.0f));
        }
        if (reward > 0)
        {
            _starIncomeActionProgress += reward;
            SendMoneyEvent(MoneyType.Star, reward, GetVehiclePosition());
        }
        if (before < MaxActionLevel && GetActionLevel(category) >= MaxActionLevel)
        {
            core.CompleteDailyMission(category);
        }
    }

    /// <summary>
    /// A citizen killed by the player: a Criminal point, and SkillKillReward stars while the
    /// skill is active.
    /// </summary>
    public void ProcessCitizenKilled(Vector3 position)
    {
        if (!_isPlaying)
        {
            return;
        }
        AddActionPoint(ActionCategory.Criminal, 1.0f);
        if (_skillActivated)
        {
            _starIncomeSkill += SkillKillReward;
            SendMoneyEvent(MoneyType.Star, SkillKillReward, position);
        }
    }

    //---------------------------------------------------------------------------------------------------
    // Health
    //---------------------------------------------------------------------------------------------------
    /// <summary>
    /// Damage to the player's vehicle, lowered by Vehicle_Hit_Damage_Decrement (%). At 0 health
    /// the first time the game waits for a revival (EvntGameOverFirst); after a revival it is
    /// game over.
    /// </summary>
    private void ProcessDamage(int damage)
    {
        if (!_isPlaying || _invincible || damage <= 0)
        {
            return;
        }
        float decrement = CoreManager.Instance.GetUserStatus(UserStatusType.Vehicle_Hit_Damage_Decrement);
        int applied = Mathf.Max(1, Mathf.FloorToInt(damage * (1.0f - Mathf.Clamp01(decrement / 100.0f))));
        int before = Mathf.CeilToInt(_health);
        _health = Mathf.Max(0.0f, _health - applied);
        SendHealthEvent(Mathf.CeilToInt(_health) - before);
        if (_health > 0.0f)
        {
            return;
        }

        _isPlaying = false;
        if (_revived)
        {
            RequestGameOverImmediately();
            return;
        }
        EventManager.Instance.QueueEvent(EventManager.Instance.GetEvent<EvntGameOverFirst>());
    }

    /// <summary>
    /// Health regenerates by Vehicle_HP_Regeneration a second; the skill by
    /// SkillRegeneration plus Vehicle_Skill_Regeneration a second, one use at a time up to the maximum.
    /// </summary>
    private void UpdateRegeneration()
    {
        CoreManager core = CoreManager.Instance;
        float hp = core.GetUserStatus(UserStatusType.Vehicle_HP_Regeneration) * Time.deltaTime;
        if (hp > 0.0f && _health < _maxHealth)
        {
            int before = Mathf.CeilToInt(_health);
            _health = Mathf.Min(_maxHealth, _health + hp);
            if (Mathf.CeilToInt(_health) != before)
            {
                SendHealthEvent(Mathf.CeilToInt(_health) - before);
            }
        }

        if (!core.CurrentVehicleData.has_skill || _skillCount >= GameLogicUtility.CalculateMaxSkillCount())
        {
            _skillRegeneration = 0.0f;
            return;
        }
        _skillRegeneration += (SkillRegeneration + core.GetUserStatus(UserStatusType.Vehicle_Skill_Regeneration)) * Time.deltaTime;
        if (_skillRegeneration >= 1.0f)
        {
            _skillRegeneration -= 1.0f;
            _skillCount++;
            EvntPlayerUpdateSkillCount e = EventManager.Instance.GetEvent<EvntPlayerUpdateSkillCount>();
            e.AmmoCount = _skillCount;
            e.Variation = 1;
            EventManager.Instance.QueueEvent(e);
        }
    }

    private void SendHealthEvent(int variation)
    {
        EvntPlayerUpdateHealth e = EventManager.Instance.GetEvent<EvntPlayerUpdateHealth>();
        e.Health = Mathf.CeilToInt(_health);
        e.Max = _maxHealth;
        e.Variation = variation;
        EventManager.Instance.QueueEvent(e);
    }

    //---------------------------------------------------------------------------------------------------
    // Skill
    //---------------------------------------------------------------------------------------------------
    public bool IsSkillActivated
    {
        get { return _skillActivated; }
    }

    /// <summary>
    /// The skill button: with a use left, the skill runs for the vehicle's activation_time plus
    /// Vehicle_Skill_Duration_Increment seconds; otherwise the activation fails.
    /// </summary>
    private IEnumerator SkillProcess()
    {
        GDEVehicleData vehicle = CoreManager.Instance.CurrentVehicleData;
        float duration = vehicle.activation_time + CoreManager.Instance.GetUserStatus(UserStatusType.Vehicle_Skill_Duration_Increment);
        bool success = _isPlaying && vehicle.has_skill && !_skillActivated && _skillCount > 0;

        EvntPlayerActivateBasicWeapon activate = EventManager.Instance.GetEvent<EvntPlayerActivateBasicWeapon>();
        if (success)
        {
            _skillCount--;
        }
        activate.Success = success;
        activate.RemainCount = _skillCount;
        activate.Duration = success ? duration : 0.0f;
        EventManager.Instance.QueueEvent(activate);
        if (!success)
        {
            yield break;
        }

        _skillActivated = true;
        yield return new WaitForSeconds(duration);
        _skillActivated = false;
        EventManager.Instance.QueueEvent(EventManager.Instance.GetEvent<EvntPlayerDeactivateBasicWeapon>());
    }

    //---------------------------------------------------------------------------------------------------
    // Effects and the vehicle's place
    //---------------------------------------------------------------------------------------------------
    /// <summary>
    /// An effect from the pool at the position; it goes back to the pool after EffectDuration
    /// seconds. Null when the pool has none of that name.
    /// </summary>
    public GameObject CreateEffect(Vector3 position, string effectName)
    {
        GameObject effect = ObjectPoolManager.Instance.GetGameObject(effectName);
        if (effect == null)
        {
            return null;
        }
        ObjectPoolEntry entry = effect.GetComponent<ObjectPoolEntry>();
        if (entry != null)
        {
            entry.OnUsed(transform);
        }
        else
        {
            effect.transform.SetParent(transform, false);
            effect.SetActive(true);
        }
        effect.transform.position = position;
        StartCoroutine(ReturnEffectProcess(effect));
        return effect;
    }

    private IEnumerator ReturnEffectProcess(GameObject effect)
    {
        yield return new WaitForSeconds(EffectDuration);
        ObjectPoolManager.Instance.ReturnGameObject(effect);
    }

    private Vector3 GetVehiclePosition()
    {
        return (PlayerVehicle != null) ? PlayerVehicle.transform.position : Vector3.zero;
    }

    /// <summary>
    /// The player's vehicle on the screen, as a local position of the canvas rect.
    /// </summary>
    public Vector2 GetVehicleCanvasPosition(RectTransform canvas)
    {
        Vector2 screen_position = RectTransformUtility.WorldToScreenPoint(Camera.main, GetVehiclePosition());
        Vector2 local_position;
        if (canvas == null || !RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas, screen_position, null, out local_position))
        {
            return Vector2.zero;
        }
        return local_position;
    }

    //---------------------------------------------------------------------------------------------------
    // Events
    //---------------------------------------------------------------------------------------------------
    private void SendReadyEvent(EvntGameInGameReadyProcess.PhaseType phase, float remain)
    {
        EvntGameInGameReadyProcess e = EventManager.Instance.GetEvent<EvntGameInGameReadyProcess>();
        e.Phase = phase;
        e.InProgressTime = remain;
        EventManager.Instance.QueueEvent(e);
    }

    private void OnEvent(EvntGameStartProcess e)
    {
        if (e.Phase == EvntGameStartProcess.PhaseType.Done)
        {
            StartSession();
        }
    }

    private void OnEvent(EvntGameReturnToLobbyProcess e)
    {
        if (e.Phase == EvntGameReturnToLobbyProcess.PhaseType.Done)
        {
            ClearSession();
        }
    }

    private void OnEvent(EvntGamePause e)
    {
        Time.timeScale = 0.0f;
    }

    private void OnEvent(EvntGameResume e)
    {
        Time.timeScale = 1.0f;
    }

    /// <summary>
    /// The revival (InGameFirstGameOver sends Wait, the hostiles die): the vehicle comes back
    /// with full health and play goes on; End follows.
    /// </summary>
    private void OnEvent(EvntGameRevivalProcess e)
    {
        if (e.Phase != EvntGameRevivalProcess.PhaseType.Wait || _gameOver || _revived)
        {
            return;
        }
        _revived = true;
        _health = _maxHealth;
        SendHealthEvent(_maxHealth);
        _isPlaying = true;

        EvntGameRevivalProcess end = EventManager.Instance.GetEvent<EvntGameRevivalProcess>();
        end.Phase = EvntGameRevivalProcess.PhaseType.End;
        EventManager.Instance.QueueEvent(end);
        StartCoroutine("InvincibleProcess");
    }

    /// <summary>
    /// After a revival the vehicle takes no damage for RevivalInvincibleDuration seconds; the
    /// invincible mark shows meanwhile.
    /// </summary>
    private IEnumerator InvincibleProcess()
    {
        SendInvincibleEvent(true);
        yield return new WaitForSeconds(RevivalInvincibleDuration);
        SendInvincibleEvent(false);
    }

    private void SendInvincibleEvent(bool invincible)
    {
        _invincible = invincible;
        EvntPlayerInvincible e = EventManager.Instance.GetEvent<EvntPlayerInvincible>();
        e.Auto = true;
        e.Invincible = invincible;
        EventManager.Instance.QueueEvent(e);
    }

    private void OnEvent(EvntGameTrapDamage e)
    {
        ProcessDamage(e.Damage);
    }

    private void OnEvent(EvntGameExplosion e)
    {
        if (!string.IsNullOrEmpty(e.ExplosionSoundName))
        {
            MasterAudio.PlaySoundAndForget(e.ExplosionSoundName);
        }
        if (PlayerVehicle != null && MathUtility.IsInsideCircle(PlayerVehicle.transform.position, e.Position, e.Radius))
        {
            ProcessDamage(e.Damage);
        }
    }

    /// <summary>
    /// The player's vehicle crashed: into a vehicle, by the two masses; into anything else, by
    /// the speed.
    /// </summary>
    private void OnEvent(EvntVehicleCrash e)
    {
        if (PlayerVehicle == null || e.Vehicle != PlayerVehicle.gameObject || e.Target == null)
        {
            return;
        }
        Rigidbody self = e.Vehicle.GetComponent<Rigidbody>();
        Rigidbody other = e.Target.GetComponent<Rigidbody>();
        if (self != null && other != null)
        {
            ProcessDamage(GameLogicUtility.CalculateVehicleCrashDamage(self.mass, other.mass, e.RelativeVelocity));
        }
        else
        {
            ProcessDamage(GameLogicUtility.CalculateBlockCrashDamage(e.Speed));
        }
    }

    private void OnEvent(EvntInputBasciWeapon e)
    {
        StartCoroutine("SkillProcess");
    }

    /// <summary>
    /// Viewers of a viewer item reached the viewer panel: they join, and count for Attention.
    /// </summary>
    private void OnEvent(EvntGameObtainViewerParticle e)
    {
        if (!_isPlaying)
        {
            return;
        }
        AddViewers(e.Amount);
        AddActionPoint(ActionCategory.Attention, 1.0f);
    }

    /// <summary>
    /// A map item gives a star for each grade of the item (its data's int_1).
    /// </summary>
    private void OnEvent(EvntGameGetMapItem e)
    {
        if (!_isPlaying || e.Data == null || e.Data.int_1 <= 0)
        {
            return;
        }
        _starIncomeMapItem += e.Data.int_1;
        SendMoneyEvent(MoneyType.Star, e.Data.int_1, e.Position);
    }

    /// <summary>
    /// A destroyed city object: its likes, raised by Like_Income_Base_Increment (%), and a
    /// Devastator point.
    /// </summary>
    private void OnEvent(EvntGameDestroyCityObject e)
    {
        if (!_isPlaying)
        {
            return;
        }
        int likes = Mathf.FloorToInt(e.LikeReward * (1.0f + CoreManager.Instance.GetUserStatus(UserStatusType.Like_Income_Base_Increment) / 100.0f));
        _likeCount += likes;
        SendMoneyEvent(MoneyType.Like, likes, e.Position);
        AddActionPoint(ActionCategory.Devastator, 1.0f);
    }
}
