using UnityEngine;

/// <summary>
/// Base for touch steering: keeps the root RectTransform and sends steering events through the
/// event manager.
/// </summary>
public class Steering : MonoBehaviour
{
	// components
	protected RectTransform _rttr;

	// member variable
	protected bool _visible;


	protected virtual void Awake( )
	{
		this._rttr = this.transform as RectTransform;
	}

	// Use this for initialization
	protected virtual void Start( )
	{ }

	// Update is called once per frame
	protected virtual void Update( )
	{
		if ( GameManager.Instance.IsPlaying == false )
			return;
		if ( GameManager.Instance.GameOver == true )
			return;

		// Control state update
		this.StartCoroutine( "UpdateVirtualControl" );
	}


	/// <summary>
	/// Update control button state
	/// NOTE : The logic is written after one fram delayed
	/// NOTE : This is assigned to by the child class
	/// </summary>
	protected virtual void UpdateControlState( ) { }
	// Delay one fram for logic
	private System.Collections.IEnumerator UpdateVirtualControl( )
	{
		// delay one fram
		yield return new WaitForEndOfFrame( );
		this.UpdateControlState( );
	}


#region Common Event methods
	protected void SendSteeringEvent( EvntInputSteering.PhaseType phase, float steer_ratio )
	{
		// Events come from the event manager and are queued, so listeners get them later rather
		// than during this call.
		var e = EventManager.Instance.GetEvent< EvntInputSteering >( );
		if ( e == null )
			return;

		e.Phase = phase;
		e.SteerRatio = steer_ratio;
		EventManager.Instance.QueueEvent( e );
	}
#endregion
}
