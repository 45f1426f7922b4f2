/*
 * Turns a touch into a floating analog stick: a press during play places the controller under the
 * finger, horizontal drags move the thumb up to half the controller's width either way, and the
 * thumb's offset becomes a steer ratio from -1 to 1. Press, drag and release go out through the
 * base class as Start, InProgress and End steering events. Every release sends End, even when the
 * press was ignored and no Start went out.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AnalogSteering : Steering, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	// components
	// GameObject
	private GameObject _controller;

	// RectTransform
	private RectTransform _rttrController;
	private RectTransform _rttrThumb;

	// value
	private float _clampWidth;
	/// <summary>
	/// Horizontal drag distance not yet applied to the thumb, so sub-unit deltas can add up across
	/// drag events until they reach one unit.
	/// </summary>
	private float _accumulatedSteering;


	protected override void Awake( )
	{
		base.Awake( );

		// GameObject
		var controller = this.transform.Find( "Controller" );
		if ( controller != null )
		{
			this._controller = controller.gameObject;
			// The cast gives null if the child is not a RectTransform, which skips positioning
			// while the GameObject is still shown and hidden.
			this._rttrController = controller as RectTransform;
		}

		// RectTransform
		this._rttrThumb = this.transform.Find( "Controller/Thumb" ) as RectTransform;
	}

	// Use this for initialization
	protected override void Start( )
	{
		base.Start( );
		// Starts with nothing accumulated. Below, the thumb's travel each way is half the
		// controller width, so a 200-wide controller lets it move 100 left or right.
		this._accumulatedSteering = 0.0f;

		// Clamp value
		if ( this._rttrController != null )
			this._clampWidth = this._rttrController.rect.width * 0.5f;
		// hide controller
		this.HideSteering( );
	}


	// Handle IPointerDown interface
	public void OnPointerDown( PointerEventData eventData )
	{
		if ( GameManager.Instance.IsPlaying == false )
			return;

		RectTransform rttr = UIManager.Instance.RttrCanvas;

		// calculate local point
		var local_point = Vector2.zero;
		// The press point is converted into the canvas's local space and ShowSteering puts the
		// controller there. A failed conversion shows nothing and sends no Start.
		var is_converted = RectTransformUtility.ScreenPointToLocalPointInRectangle( rttr, eventData.position, eventData.enterEventCamera, out local_point );
		if ( is_converted == true )
			this.ShowSteering( local_point );
	}


	// Handle IPointerUp interface
	public void OnPointerUp( PointerEventData eventData )
	{
		// Hides regardless of game state, so a release after play stops still sends End.
		this.HideSteering( );
	}


	// Handle IDragHandler interface
	public void OnDrag( PointerEventData eventData )
	{
		// Drags only count between a press that showed the controller and the next release.
		if ( this._visible == false )
			return;

		this._accumulatedSteering += eventData.delta.x;
		// Less than one unit of total movement is kept for a later drag event rather than moving
		// the thumb.
		if ( Mathf.Abs( this._accumulatedSteering ) < 1.0f )
			return;

		var anchored_pos = this._rttrThumb.anchoredPosition;

		// Dragging further outward is multiplied by a factor that falls to 0.8 at the edge, so the
		// thumb slows down there.
		if ( ( eventData.delta.x * anchored_pos.x ) > 0.0f )
		{
			// With a clamp width of 100, a thumb at 50 and a rightward delta of 10, the factor is
			// 1 - 0.5 * 0.2 = 0.9, so the thumb moves 9 to 59. Dragging back toward the centre is
			// never reduced.
			float reduction = 1.0f - Mathf.Abs( ( anchored_pos.x / this._clampWidth ) ) * 0.2f;
			this._accumulatedSteering *= reduction;
		}

		anchored_pos.x = Mathf.Clamp( ( anchored_pos.x + this._accumulatedSteering ), -this._clampWidth, this._clampWidth );

		// move to new position
		if ( this._rttrThumb != null )
			this._rttrThumb.anchoredPosition = anchored_pos;

		// steer ratio
		float rate = Mathf.Clamp( ( anchored_pos.x / this._clampWidth ), -1.0f, 1.0f );
		// The ratio is the thumb offset over the clamp width, so the thumb at 59 above sends 0.59.
		this.SendSteeringEvent( EvntInputSteering.PhaseType.InProgress, rate );

		// Cleared only after a move, which is why small deltas carry over to the next drag event.
		this._accumulatedSteering = 0.0f;
	}
#region Implementation of virtual methods
	/// <summary>
	/// Events go out directly from the pointer callbacks, so the end-of-frame hook the base class
	/// runs on each playing frame has nothing to do here.
	/// </summary>
	protected override void UpdateControlState( )
	{ }
#endregion
#region Member Methods
	/// <summary>
	/// Moves the controller to the press point, recentres the thumb and sends Start with a ratio of
	/// 0. Setting _visible is what lets OnDrag act.
	/// </summary>
	private void ShowSteering( Vector2 local_point )
	{
		// move to new position
		if ( this._rttrController != null )
			this._rttrController.anchoredPosition = local_point;

		// reset thumb position
		if ( this._rttrThumb != null )
			this._rttrThumb.anchoredPosition = Vector2.zero;

		// show controller
		if ( this._controller != null )
			this._controller.SetActive( true );

		// edit variables
		this._visible = true;
		this._accumulatedSteering = 0.0f;

		// send steer start event
		this.SendSteeringEvent( EvntInputSteering.PhaseType.Start, 0.0f );
	}


	/// <summary>
	/// Start also calls this, so the controller begins hidden and one End event with ratio 0 goes
	/// out when the component starts.
	/// </summary>
	private void HideSteering( )
	{
		// hide controller
		this._visible = false;

		if ( this._controller != null )
			this._controller.SetActive( false );

		if ( this._rttrThumb != null )
			this._rttrThumb.anchoredPosition = Vector2.zero;

		// send steer end event
		this.SendSteeringEvent( EvntInputSteering.PhaseType.End, 0.0f );
	}


	/// <summary>
	/// Scans the touches in order and stops once a touch that began this frame lies in the steering
	/// area. When it returns true, the outs hold that touch's screen and canvas-local positions.
	/// </summary>
	private bool IsTouchOverJoystickArea( out Vector2 local_position, out Vector2 screen_position )
	{
		var is_visible = false;
		var is_exchanged = false;
		local_position = Vector2.zero;
		screen_position = Vector2.zero;

		int count = this.GetTouchCount( );
		for ( int i = 0; ( i < count && is_visible == false ); ++i )
		{
			// Check if touched in this frame
			if ( Input.GetTouch( i ).phase == TouchPhase.Began )
			{
				screen_position = Input.GetTouch( i ).position;
				is_exchanged = true;
			}


			if ( is_exchanged == true )
			{
				if ( this.IsSteeringArea( screen_position, ref local_position ) )
					is_visible = true;
			}
		}

		return is_visible;
	}


	/// <summary>
	/// The area is the canvas quadrant left of and below the canvas pivot, where both local
	/// coordinates are negative. The null camera is the one Unity expects for a screen-space
	/// overlay canvas.
	/// </summary>
	private bool IsSteeringArea( Vector2 screen_position, ref Vector2 local_position )
	{
		RectTransform rttr = UIManager.Instance.RttrCanvas;

		// To local point
		if ( RectTransformUtility.ScreenPointToLocalPointInRectangle( rttr, screen_position, null, out local_position ) == false )
			return false;

		// Check if area is available 
		if ( local_position.y < 0.0f && local_position.x < 0.0f )
			return true;

		// not supported
		return false;
	}


	private int GetTouchCount()
	{
		return Input.touchCount;
	}
#endregion
}
