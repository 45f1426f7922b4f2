/*
 * Drives the in-game top bar: the player's name, a star counter and a like counter that roll
 * toward the totals held by GameManager, and a minutes:seconds game clock, all refreshed every
 * frame. Money particle events play the Activate trigger on the star or like panel. OnStartGame
 * resets the counters, the position and the clock. Enter clears the counter texts and slides the
 * bar down from above into its default position. Register hands the bar to UIManager as the TopBar
 * entry.
 */
using UnityEngine;
using System.Text;
using TMPro;

public class InGameTopBar : InGameBase
{
	// components
	private RectTransform _rttr;
	private Animator _animatorStar;
	private Animator _animatorLike;
	private TextMeshProUGUI _txtUserName;
	private TextMeshProUGUI _txtStar;
	private TextMeshProUGUI _txtLike;
	private TextMeshProUGUI _txtGameTimer;

	/// <summary>
	/// The values currently shown, which trail the game totals until UpdateStar and UpdateLike
	/// catch up.
	/// </summary>
	private int _currentStar;
	private int _currentLike;

	// constants
	private readonly Vector2 _kDefaultPosition = Vector2.zero;
	/// <summary>
	/// An extra one-unit step added to each frame's rounded step, upward when rising and downward
	/// when falling.
	/// </summary>
	private readonly int _kDefaultMoneyVariation = 1;


	protected override void Awake( )
	{
		base.Awake( );

		// components
		this._rttr = this.transform as RectTransform;

		// A missing child leaves its field null, and each use below checks for that.
		var user_name = this.transform.Find( "Left/Logo/Name" );
		if ( user_name != null )
			this._txtUserName = user_name.GetComponent< TextMeshProUGUI >( );

		var star_panel = this.transform.Find( "Right/Star" );
		if ( star_panel != null )
			this._animatorStar = star_panel.GetComponent< Animator >( );

		var like_panel = this.transform.Find( "Right/Like" );
		if ( like_panel != null )
			this._animatorLike = like_panel.GetComponent< Animator >( );

		var star = this.transform.Find( "Right/Star/Count" );
		if ( star != null )
			this._txtStar = star.GetComponent< TextMeshProUGUI >( );

		var like = this.transform.Find( "Right/Like/Count" );
		if ( like != null )
			this._txtLike = like.GetComponent< TextMeshProUGUI >( );

		var game_timer = this.transform.Find( "Game Time" );
		if ( game_timer != null )
			this._txtGameTimer = game_timer.GetComponent< TextMeshProUGUI >( );
	}


	// Use this for initialization
	new void Start( )
	{
		// events
		EventManager.Instance.AddListener< EvntGameObtainMoneyParticle >( this.OnEvent );
	}


	// Update is called once per frame
	new void Update( )
	{
		// Counters and clock are redrawn every frame whether or not a game is running.
		this.UpdateStar( );
		this.UpdateLike( );
		this.UpdateGameTime( );
	}


#region InGameBase Interface
	protected override void Register( )
	{
		var ui_info = new Common.InGameGUIInfo( this.gameObject, this );
		UIManager.Instance.RegisterIngameGUI( Common.InGameGUIType.TopBar, ui_info );
	}


	public override void OnStartGame( )
	{
		// Shown counts reset to 0, so the counters roll up from zero toward the new game's totals.
		this._currentStar = 0;
		this._currentLike = 0;

		this.ClearIncomeInformations( );

		// position & user name
		if ( this._rttr != null )
			this._rttr.anchoredPosition = this._kDefaultPosition;

		if ( this._txtUserName != null )
			this._txtUserName.SetText( CoreManager.Instance.UserName );

		// reset game timer
		if ( this._txtGameTimer != null )
			this._txtGameTimer.SetText( "00:00" );
	}


	public override void OnEndGame( )
	{ }


	public override void Enter( )
	{
		this.ClearIncomeInformations( );
		// This coroutine slides the bar in. Passing false to EnterProcess would swap its start and
		// destination.
		this.StartCoroutine( this.EnterProcess( true ) );
	}
#endregion
#region Member Methods
	private System.Collections.IEnumerator EnterProcess( bool enter )
	{
		if ( this._rttr == null )
			yield break;

		// Only y is animated, between 150 for hidden and the default y of 0 for shown. x stays
		// where it is.
		var pos1 = new Vector2( _rttr.anchoredPosition.x, 150.0f );
		var pos2 = new Vector2( _rttr.anchoredPosition.x, this._kDefaultPosition.y );

		var start = ( enter ) ? pos1 : pos2;
		var dest = ( enter ) ? pos2 : pos1;

		var acceleration = 0.0f;
		var position = start;
		this._rttr.anchoredPosition = position;

		while ( Mathf.Abs( dest.y - position.y ) > 0.1f )
		{
			// Speed starts at 300 units a second and gains 600 each second. At 60 fps the first
			// frame moves about (300 + 10) / 60 ≈ 5.2 units, and the full 150 takes about 0.37 s.
			acceleration += 600.0f * Time.deltaTime;

			var amount = ( 300.0f + acceleration ) * Time.deltaTime;
			// Clamping between start and destination prevents overshoot, so the loop always ends
			// on or within 0.1 of the destination.
			if ( dest.y > start.y )
				position.y = Mathf.Clamp( ( position.y + amount ), start.y, dest.y );
			else
				position.y = Mathf.Clamp( ( position.y - amount ), dest.y, start.y );

			this._rttr.anchoredPosition = position;

			yield return null;
		}

		// Snaps to the exact destination once within 0.1.
		this._rttr.anchoredPosition = dest;
	}


	private void ClearIncomeInformations( )
	{
		// Only the texts are reset here. The shown-count fields keep their values.
		if ( this._txtStar != null )
			this._txtStar.SetText( "0" );

		if ( this._txtLike != null )
			this._txtLike.SetText( "0" );
	}


	private void UpdateStar( )
	{
		if ( this._txtStar == null )
			return;

		var current_star = GameManager.Instance.CurrentStarCount;
		if ( this._currentStar == current_star )
			return;

		// Rising from 0 to 100 at 60 fps: rate = 100 * 7.5 + 10 = 760, the step is round(12.7) =
		// 13, and adding 1 gives 14, capped by Min at the total. Falling from 100 to 0: rate =
		// -740, the step is -12, and subtracting 1 gives 87.
		var rate = ( ( float )( current_star - this._currentStar ) * 7.5f ) + 10.0f;
		var variation = Mathf.RoundToInt( rate * Time.deltaTime );
		// When the total falls, the Max keeps the shown count from going below the total.
		if ( this._currentStar > current_star )
			this._currentStar = Mathf.Max( current_star, ( this._currentStar + ( variation - this._kDefaultMoneyVariation ) ) );
		else
			this._currentStar = Mathf.Min( current_star, ( this._currentStar + ( variation + this._kDefaultMoneyVariation ) ) );

		// N0 prints no decimals and uses the current culture's group separators.
		this._txtStar.SetText( this._currentStar.ToString( "N0" ) );
	}


	private void UpdateLike( )
	{
		if ( this._txtLike == null )
			return;

		var current_like = GameManager.Instance.CurrentLikeCount;
		if ( this._currentLike == current_like )
			return;

		// Same rule as UpdateStar, with the like total as the target.
		var rate = ( ( float )( current_like - this._currentLike ) * 7.5f ) + 10.0f;
		var variation = Mathf.RoundToInt( rate * Time.deltaTime );
		if ( this._currentLike > current_like )
			this._currentLike = Mathf.Max( current_like, ( this._currentLike + ( variation - this._kDefaultMoneyVariation ) ) );
		else
			this._currentLike = Mathf.Min( current_like, ( this._currentLike + ( variation + this._kDefaultMoneyVariation ) ) );

		this._txtLike.SetText( this._currentLike.ToString( "N0" ) );
	}


	private void UpdateGameTime( )
	{
		if ( this._txtGameTimer == null )
			return;

		// The StringBuilder is shared through ResourceManager, so its length is cleared before
		// each use.
		var sb = ResourceManager.Instance.StringBuilder;
		if ( sb == null )
			return;

		var game_time = GameManager.Instance.GameTime;
		// TimeSpan.Minutes is the minutes part within an hour, so 3725 seconds shows as 02:05 and
		// the hour is dropped.
		var time_span = System.TimeSpan.FromSeconds( ( double )game_time );

		sb.Length = 0;
		sb.AppendFormat( "{0:D2}:{1:D2}", time_span.Minutes, time_span.Seconds );
		this._txtGameTimer.SetText( sb.ToString( ) );
	}
#endregion
#region Event Methods
	private void OnEvent( EvntGameObtainMoneyParticle e )
	{
		// Any money type other than Star plays the like panel's trigger.
		if ( e.Type.Equals( Common.MoneyType.Star )  )
		{
			if ( this._animatorStar != null )
				this._animatorStar.SetTrigger( "Activate" );
		}
		else // Common.MoneyType.Like
		{
			if ( this._animatorLike != null )
				this._animatorLike.SetTrigger( "Activate" );
		}
	}
#endregion
}
