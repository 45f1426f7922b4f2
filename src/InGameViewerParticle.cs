/*
 * Animates one pooled viewer particle on the UI. OnUsed places it over the screen projection of
 * SourceLocation3D and picks a random outward direction and speed. Update then spreads it outward
 * for 0.25 s and pulls it into the viewer panel. On arrival it queues an obtain event carrying
 * Reward and returns to the object pool. OnUsed reads Grade and SourceLocation3D, so these need
 * their values before it runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameViewerParticle : ObjectPoolEntry
{
	// values
	[HideInInspector]
	public int Reward;
	[HideInInspector]
	public int Grade;

	[HideInInspector]
	public Vector3 SourceLocation3D;


	private enum PhaseType
	{
		Spread,
		Absorb
	}


	// components
	private RectTransform _rttr;
	private RectTransform _rttrParent;
	private Image _imgIcon;

	private PhaseType _phase;
	private Vector2 _spreadDirection;
	private float _acceleration;
	private float _deceleration;
	private float _spreadSpeed;
	private float _spreadAcceleration;
	private float _timeElapsed;
	private Vector2 _destination;

	// constants
	private readonly Vector2 _kInitialOffset = new Vector2( 0.0f, 0.0f );
	private readonly float _kSpreadDuration = 0.25f;
	private readonly float _kSpreadStartMinSpeed = 50.0f;
	private readonly float _kSpreadStartMaxSpeed = 100.0f;


	protected override void Awake( )
	{
		base.Awake( );

		// components
		this._rttr = this.transform as RectTransform;

		var icon = this.transform.Find( "Icon" );
		if ( icon != null )
			this._imgIcon = icon.GetComponent< Image >( );
	}


	// Update is called once per frame
	void Update()
	{
		if ( this._rttr == null )
			return;

		this._timeElapsed += Time.deltaTime;

		var ap = this._rttr.anchoredPosition;
		switch( this._phase )
		{
		case PhaseType.Spread:
			this._acceleration += ( this._spreadAcceleration * Time.deltaTime );

			var speed = this._spreadSpeed + this._acceleration;
			var direction = this._spreadDirection.normalized * ( speed * Time.deltaTime );
			this._rttr.anchoredPosition += direction;

			// After 0.25 s the viewer panel's position is converted once into the parent's
			// anchored space and kept as the target.
			if ( this._timeElapsed > this._kSpreadDuration )
			{
				this._phase = PhaseType.Absorb;
				this._timeElapsed = 0.0f;
				this._acceleration = 0.0f;

				// inhale
				RectTransform destination = UIManager.Instance.ViewerPanel;
				this._destination = MathUtility.ConvertAnchoredPosition( destination, this._rttrParent );
			}
			break;
		case PhaseType.Absorb:
			// Pull speed toward the target grows by 800 per second each second. The leftover
			// outward drift starts at 200 and loses 80 per second, reaching 0 after 2.5 s.
			this._acceleration += ( 800.0f * Time.deltaTime );
			this._deceleration += ( 80.0f * Time.deltaTime );

			var value = this._acceleration * Time.deltaTime;
			var speed_dec = ( Mathf.Max( 0.0f, 200.0f - this._deceleration ) * Time.deltaTime );
			var spread_dir = this._spreadDirection.normalized * speed_dec;
			var dest_dir = ( this._destination - ap ).normalized * value;
			var distance = ( this._destination - ap ).magnitude;

			// Clamping the step to the remaining distance keeps the particle from passing the
			// target.
			var dir = Vector2.ClampMagnitude( ( spread_dir + dest_dir ), distance );
			this._rttr.anchoredPosition += dir;

			// Arrival means being within about 2.24 units, the square root of 5.
			if ( ( this._rttr.anchoredPosition - this._destination ).sqrMagnitude < 5.0f )
			{
				// send obtain event
				this.SendObtainEvent( );

				// return to pool
				ObjectPoolManager.Instance.ReturnGameObject( this.gameObject );
			}
			break;
		}
	}


	public override void OnUsed( Transform parent )
	{
		base.OnUsed( parent );
		this._phase = PhaseType.Spread;
		// Only the direction of this random point is used, through normalized.
		this._spreadDirection = Random.insideUnitCircle;
		this._acceleration = 0.0f;
		this._deceleration = 0.0f;
		this._timeElapsed = 0.0f;

		this._spreadSpeed = Random.Range( this._kSpreadStartMinSpeed, this._kSpreadStartMaxSpeed );
		// Outward speed starts between 50 and 100 and gains 600 to 1200 per second during the
		// spread.
		this._spreadAcceleration = Random.Range( 600.0f, 1200.0f );

		if ( this._rttr != null )
		{
			// Positions here and in Update are in this parent's local space.
			this._rttrParent = this._rttr.parent as RectTransform;
			this._rttr.localPosition = this.CalculateInitialPosition( );
		}

		if ( this._imgIcon != null )
		{
			// Grade counts from 1 here, so grade 1 uses sprite 0.
			this._imgIcon.sprite = ResourceManager.Instance.GetViewerParticle( this.Grade - 1 );
			this._imgIcon.SetNativeSize( );
		}
	}


	private Vector2 CalculateInitialPosition( )
	{
		if ( this._rttrParent == null )
			return Vector2.zero;

		// Projects the world point through Camera.main and then into the parent with a null
		// camera. A failed conversion places the particle at the parent's origin.
		var screen_position = RectTransformUtility.WorldToScreenPoint( Camera.main, this.SourceLocation3D );
		Vector2 local_position = Vector2.zero;
		if ( RectTransformUtility.ScreenPointToLocalPointInRectangle( this._rttrParent, screen_position, null, out local_position ) == false )
			return Vector2.zero;

		return local_position + this._kInitialOffset;
	}


	private void SendObtainEvent( )
	{
		var e = EventManager.Instance.GetEvent< EvntGameObtainViewerParticle >( );
		// No event is queued if EventManager has none to hand out.
		if ( e == null )
			return;

		e.Amount = this.Reward;
		EventManager.Instance.QueueEvent( e );
	}
}
