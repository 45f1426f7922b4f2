using UnityEngine;

/// <summary>
/// Base of the pooled citizens (NPC vehicles). A citizen has health and takes the player's
/// attacks and explosions (global events) and its own crashes (raised on its EventController by
/// its collisions). When killed it lies DeadDuration seconds, then asks to disappear with
/// EvntInternalReqDisappear on its EventController.
/// </summary>
public abstract class Citizen : ObjectPoolEntry
{
    // Inspector
    public int MaxHealth = 100;
    public float DeadDuration = 3.0f;

    [HideInInspector]
    public int Identifier = 0;

    protected bool _alive = false;
    protected Rigidbody _rigidbody = null;

    private int _health = 0;
    private float _deadTimeElapsed = 0.0f;

    private static int _lastIdentifier = 0;

    public int Health
    {
        get { return _health; }
    }

    public abstract Common.ECitizenType GetCitizenType();

    protected override void Awake()
    {
        base.Awake();

        _rigidbody = GetComponent<Rigidbody>();
        if (_ec != null)
        {
            _ec.AddListener<EvntVehicleCrash>(OnEvent);
        }
    }

    protected virtual void Update()
    {
        if (_alive)
        {
            return;
        }
        _deadTimeElapsed += Time.deltaTime;
        if (_deadTimeElapsed >= DeadDuration)
        {
            _deadTimeElapsed = float.MinValue;
            if (_ec != null)
            {
                _ec.Raise(_ec.GetEvent<EvntInternalReqDisappear>());
            }
            else
            {
                ObjectPoolManager.Instance.ReturnGameObject(gameObject);
            }
        }
    }

    /// <summary>
    /// A taken citizen gets a new Identifier and full health.
    /// </summary>
    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        Identifier = ++_lastIdentifier;
        _health = MaxHealth;
        _alive = true;
        _deadTimeElapsed = 0.0f;

        EventManager.Instance.AddListener<EvntPlayerAttack>(OnEvent);
        EventManager.Instance.AddListener<EvntGameExplosion>(OnEvent);
    }

    public override void OnReturnToObjectPool()
    {
        base.OnReturnToObjectPool();

        _alive = false;
        EventManager.Instance.RemoveListener<EvntPlayerAttack>(OnEvent);
        EventManager.Instance.RemoveListener<EvntGameExplosion>(OnEvent);
    }

    /// <summary>
    /// A collision is this citizen's crash into what it hit.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if (_ec == null || !_alive)
        {
            return;
        }
        EvntVehicleCrash e = _ec.GetEvent<EvntVehicleCrash>();
        e.Vehicle = gameObject;
        e.Target = collision.gameObject;
        e.Speed = (_rigidbody != null) ? _rigidbody.velocity.magnitude : 0.0f;
        e.RelativeVelocity = collision.relativeVelocity;
        _ec.Raise(e);
    }

    //---------------------------------------------------------------------------------------------------
    // Health
    //---------------------------------------------------------------------------------------------------
    /// <summary>
    /// Changes the health within 0..MaxHealth. At 0 the citizen dies; killed by the player's
    /// vehicle, it is reported to GameManager.ProcessCitizenKilled. A null attacker gives no credit.
    /// </summary>
    protected void ProcessHealth(int delta, GameObject attacker)
    {
        if (!_alive)
        {
            return;
        }
        _health = Mathf.Clamp(_health + delta, 0, MaxHealth);
        if (_health > 0)
        {
            return;
        }

        _alive = false;
        _deadTimeElapsed = 0.0f;
        if (attacker != null && attacker == GetPlayerVehicle())
        {
            GameManager.Instance.ProcessCitizenKilled(_transform.position);
        }
    }

    private static GameObject GetPlayerVehicle()
    {
        VehicleController vehicle = GameManager.Instance.VehicleController;
        return (vehicle != null) ? vehicle.gameObject : null;
    }

    /// <summary>
    /// A floating number of the health change over the citizen: the pooled "Damage_Text_01".
    /// </summary>
    protected void CreateDamageText(Common.HealthType type, int amount)
    {
        if (_transform == null)
        {
            return;
        }
        GameObject text = GameManager.Instance.CreateEffect(_transform.position + Vector3.up * 2.0f, "Damage_Text_01");
        TMPro.TMP_Text tmp = (text != null) ? text.GetComponentInChildren<TMPro.TMP_Text>() : null;
        if (tmp == null)
        {
            return;
        }
        tmp.SetText(amount.ToString("N0"));
        tmp.color = (type == Common.HealthType.Damage_Normal) ? Color.white : new Color(1.0f, 0.55f, 0.1f);
    }

    /// <summary>
    /// Passes a blast that caught the citizen on to its body: the explosion's force throws it.
    /// </summary>
    protected void SendExplosionEvent(EvntGameExplosion e)
    {
        if (_rigidbody == null)
        {
            return;
        }
        _rigidbody.AddExplosionForce(e.ExplosionForce, e.Position, e.Radius, e.ExplosionUpwardModifier, ForceMode.VelocityChange);
    }

    //---------------------------------------------------------------------------------------------------
    // Events
    //---------------------------------------------------------------------------------------------------
    /// <summary>
    /// The player's attack on this citizen: its damage, credited to the player's vehicle.
    /// </summary>
    protected virtual void OnEvent(EvntPlayerAttack e)
    {
        if (e.Target != gameObject)
        {
            return;
        }
        ProcessHealth(-e.Damage, GetPlayerVehicle());
    }

    protected virtual void OnEvent(EvntGameExplosion e)
    {
        if (_transform == null || !MathUtility.IsInsideCircle(_transform.position, e.Position, e.Radius))
        {
            return;
        }
        ProcessHealth(-e.Damage, e.Owner);
        SendExplosionEvent(e);
    }

    /// <summary>
    /// A crash into a block hurts by the speed, a crash into a vehicle by the two masses.
    /// </summary>
    protected virtual void OnEvent(EvntVehicleCrash e)
    {
        if (e.Target == null)
        {
            return;
        }
        int damage = GameLogicUtility.CalculateBlockCrashDamage(e.Speed);
        Rigidbody other = e.Target.GetComponent<Rigidbody>();
        if (other != null && _rigidbody != null)
        {
            damage = GameLogicUtility.CalculateVehicleCrashDamage(_rigidbody.mass, other.mass, e.RelativeVelocity);
        }
        ProcessHealth(-damage, e.Target);
    }
}
