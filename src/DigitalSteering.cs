/*
 * Turns presses on the left or right half of its rect into digital steering that ramps up while
 * held. Up to two pointers are tracked. A press in a new direction becomes primary and pushes the
 * previous pointer to the secondary slot, and releasing the primary hands steering back to the
 * secondary. Start goes out on each accepted press, InProgress goes out on each tick of the base
 * class's end-of-frame hook while a pointer is held, and End goes out once no pointer is left. The
 * ramp is held time divided by a time-to-max, plus an initial ratio, and both values are larger
 * when the vehicle has drift enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DigitalSteering : Steering, IPointerDownHandler, IPointerUpHandler
{
	// value
	public bool FullscreenSteering;

	/// <summary>
	/// Both pointer slots hold _kNullPointerID when empty.
	/// </summary>
	private int _primaryPointerID;
	private int _secondaryPointerID;
	/// <summary>
	/// Steering side: 1 for right, -1 for left, 0 for none.
	/// </summary>
	private int _direction;
	private int _secondaryDirection;

	// timer
	private float _updateTimer;
	/// <summary>
	/// Held time counted in whole ticks and fed to the ramp in CalculateSteerRatio.
	/// </summary>
	private float _timeElapsed;

	// constants
	private readonly float _kTick = 0.05f;
	private readonly float _timeToMaxDirection = 0.1f;
	private readonly float _initialRatio = 0.15f;
	private readonly float _timeToMaxDirectionForDrift = 0.2f;
	private readonly float _initialRatioForDrift = 0.5f;
	private readonly int _kNullPointerID = -9999;



	private void OnEnable( )
	{
		// Each enable starts with both slots empty and the ramp at zero.
		this.ClearVariables( );
	}


	// Handle IPointerDown interface
	public void OnPointerDown( PointerEventData eventData )
	{
		if ( GameManager.Instance.IsPlaying == false )
			return;

		// need empty pointer
		if ( this.IsAvailableSteering( ) == false )
			return;
		// same direction
		var direction = this.CalculateTouchDirection( eventData.position, eventData.pressEventCamera );
		// Also drops a press whose position cannot be converted while nothing is held, because
		// both directions are then 0.
		if ( direction == this._direction )
			return;

		// reset timers
		this._updateTimer = 0.0f;
		// Switching direction restarts the ramp from its initial ratio.
		this._timeElapsed = 0.0f;

		// first touch is not empty
		if ( this._primaryPointerID != this._kNullPointerID )
		{
			// The earlier press is kept so that its direction can come back when the new one is
			// released.
			this._secondaryDirection = this._direction;
			this._secondaryPointerID = this._primaryPointerID;
		}

		this._primaryPointerID = eventData.pointerId;
		this._direction = direction;

		// send event
		this.SendSteeringEvent( EvntInputSteering.PhaseType.Start, this.CalculateSteerRatio( ) );
	}


	// Handle IPointerUp interface
	public void OnPointerUp( PointerEventData eventData )
	{
		if ( this._primaryPointerID == eventData.pointerId )
		{
			// Promoting the secondary sends no event and keeps the timers, so the next InProgress
			// carries the old direction at the ratio already reached.
			if ( this._secondaryPointerID != this._kNullPointerID )
			{
				this._primaryPointerID = this._secondaryPointerID;
				this._secondaryPointerID = this._kNullPointerID;

				this._direction = this._secondaryDirection;
				this._secondaryDirection = 0;
			}
			else
				this.ClearVariables( );

			// process end state
			this.ProcessPointerEndState( );
		}
		else if ( this._secondaryPointerID == eventData.pointerId )
		{
			this._secondaryPointerID = this._kNullPointerID;
			this._secondaryDirection = 0;

			// process end state
			this.ProcessPointerEndState( );
		}
	}
#region Implementation of virtual methods
	protected override void UpdateControlState( )
	{
		// there's nothing do to
		if ( this._primaryPointerID == this._kNullPointerID )
			return;

		this._updateTimer += Time.deltaTime;
		if ( this._updateTimer < this._kTick )
			return;

		// The timer restarts after each tick, so InProgress goes out every 0.05 s.
		this._updateTimer = 0.0f;
		this._timeElapsed += this._kTick;
		this.SendSteeringEvent( EvntInputSteering.PhaseType.InProgress, this.CalculateSteerRatio( ) );
	}
#endregion
#region Member Methods
	private bool IsAvailableSteering( )
	{
		// With both slots taken, a third finger is ignored.
		if ( this._primaryPointerID != this._kNullPointerID && this._secondaryPointerID != this._kNullPointerID )
			return false;

		return true;
	}


	private void ProcessPointerEndState( )
	{
		// it's not empty pointer
		if ( this._primaryPointerID != this._kNullPointerID )
			return;

		// Clearing first sets _direction to 0, so the End ratio always comes out as 0.
		this.ClearVariables( );
		this.SendSteeringEvent( EvntInputSteering.PhaseType.End, this.CalculateSteerRatio( ) );
	}


	private int CalculateTouchDirection( Vector2 position, Camera camera )
	{
		// A local x greater than 0 lies right of the rect's pivot and gives 1, and any other x,
		// including exactly 0, gives -1. The result is 0 only when there is no rect or the point
		// cannot be converted.
		if ( this._rttr == null )
			return 0;

		var local_point = Vector2.zero;
		if ( RectTransformUtility.ScreenPointToLocalPointInRectangle( this._rttr, position, camera, out local_point ) == false )
			return 0;

		if ( local_point.x > 0.0f )
			return 1;

		return -1;
	}


	private float CalculateSteerRatio( )
	{
		var controller = GameManager.Instance.VehicleController;
		if ( controller == null )
			return 0.0f;

		var initial_ratio = ( controller.EnableDrift ) ? this._initialRatioForDrift : this._initialRatio;
		var time_to_max_dir = ( controller.EnableDrift ) ? this._timeToMaxDirectionForDrift : this._timeToMaxDirection;
		// Without drift the ratio is 0.15 at the press, 0.15 + 0.05 / 0.1 = 0.65 after one tick,
		// and 1.15 clamped to 1 after two. With drift it is 0.5, then 0.75, then 1.0.
		var ratio = ( ( this._timeElapsed / time_to_max_dir ) + initial_ratio ) * this._direction;
		ratio = Mathf.Clamp( ratio, -1.0f, 1.0f );

		return ratio;
	}


	private void ClearVariables( )
	{
		this._primaryPointerID = this._kNullPointerID;
		this._secondaryPointerID = this._kNullPointerID;
		this._direction = 0;
		this._secondaryDirection = 0;
		this._updateTimer = 0.0f;
		this._timeElapsed = 0.0f;
	}


	private void HideFullscreenButtons( )
	{
		if ( this.FullscreenSteering == false )
			return;

		// hide left/right panel
		var left = this._rttr.Find( "Left" );
		if ( left != null )
			left.gameObject.SetActive( false );

		var right = this._rttr.Find( "Right" );
		if ( right != null )
			right.gameObject.SetActive( false );
	}
#endregion
#region Tutorial Methods
	/// <summary>
	/// These let an event trigger that passes BaseEventData run the same press and release logic.
	/// </summary>
	public void OnTutorialPointerDown( BaseEventData data ) { this.OnPointerDown( data as PointerEventData ); }
	public void OnTutorialPointerUp( BaseEventData data ) { this.OnPointerUp( data as PointerEventData ); }
#endregion
}
