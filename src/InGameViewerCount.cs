/*
 * Shows the live viewer count, rolling it toward GameManager's total every frame, together with a
 * "+N/s" growth-rate label and a short popup for each change. Viewer update events restart the
 * popup, which rises 30 units while it fades. Increment events rewrite the rate label. OnStartGame
 * zeroes the count and reads the current rate from GameManager. OnEndGame zeroes the count, hides
 * the popup and stops any running animation. Register hands the panel to UIManager as the
 * ViewerCount entry.
 */
using UnityEngine;
using System.Text;
using TMPro;

public class InGameViewerCount : InGameBase
{
	// components
	private GameObject _viewerVariation;
	private RectTransform _rttrViewerVariation;
	private TextMeshProUGUI _txtViewerCount;
	private TextMeshProUGUI _txtViewerVariation;
	private TextMeshProUGUI _txtViewerIncrement;

	/// <summary>
	/// The count currently shown, which trails GameManager.CurrentViewerCount.
	/// </summary>
	private int _currentViewerCount;

	// constants
	private readonly int _kDefaultViewerVariation = 1;


	protected override void Awake( )
	{
		base.Awake( );
		this.InitializeViewerCount( );
	}


	// Use this for initialization
	new void Start( )
	{
		// events
		EventManager.Instance.AddListener< EvntGameUpdateViewer >( this.OnEvent );
		// Both handlers are named OnEvent, and overload resolution picks the one that matches each
		// event type.
		EventManager.Instance.AddListener< EvntGameUpdateViewerIncrement >( this.OnEvent );
	}


	// Update is called once per frame
	new void Update()
	{
		this.UpdateViewerCount( );
	}


#region InGameBase Interface
	protected override void Register( )
	{
		var ui_info = new Common.InGameGUIInfo( this.gameObject, this );
		UIManager.Instance.RegisterIngameGUI( Common.InGameGUIType.ViewerCount, ui_info );
	}


	public override void OnStartGame( )
	{
		if ( this._txtViewerCount != null )
			this._txtViewerCount.SetText( "0" );

		this.UpdateViewerIncrement( GameManager.Instance.ViewerIncrement );

		this._currentViewerCount = 0;
	}


	public override void OnEndGame( )
	{
		this._currentViewerCount = 0;
		if ( this._viewerVariation != null )
			this._viewerVariation.SetActive( false );

		if ( this._txtViewerCount != null )
			this._txtViewerCount.SetText( this._currentViewerCount.ToString( ) );

		// Stops a popup mid-rise. It was hidden just above, so it does not stay on screen.
		this.StopAllCoroutines( );
	}
#endregion
#region Member Methods
	private void InitializeViewerCount( )
	{
		this._currentViewerCount = 0;

		// viewer count
		var viewer_count = this.transform.Find( "Count" );
		if ( viewer_count != null )
			this._txtViewerCount = viewer_count.GetComponent< TextMeshProUGUI >( );

		// viewer variation
		var viewer_variation = this.transform.Find( "Variation" );
		if ( viewer_variation != null )
		{
			this._viewerVariation = viewer_variation.gameObject;
			this._rttrViewerVariation = viewer_variation as RectTransform;
			// The popup's text, position and visibility all come from the single Variation object.
			this._txtViewerVariation = viewer_variation.GetComponent< TextMeshProUGUI >( );

			if ( this._viewerVariation != null )
				this._viewerVariation.SetActive( false );
		}

		// viewer increment
		var viewer_increment = this.transform.Find( "Increment" );
		if ( viewer_increment != null )
			this._txtViewerIncrement = viewer_increment.GetComponent< TextMeshProUGUI >( );
	}


	/// <summary>
	/// Works like the top bar counters: the step scales with the gap plus 1 on the way up, and a
	/// drop stops at the target.
	/// </summary>
	private void UpdateViewerCount( )
	{
		if ( this._txtViewerCount == null )
			return;

		// The target viewer count
		var viewer = GameManager.Instance.CurrentViewerCount;
		// there's nothing to do
		if ( this._currentViewerCount == viewer )
			return;

		// Simulates increase of viewer count
		var rate = ( ( float )( viewer - this._currentViewerCount ) * 7.5f ) + 10.0f;
		// Rising from 0 to 200 with a 0.02 s frame: rate = 1510, the step is round(30.2) = 30, and
		// adding 1 gives 31.
		var increment = Mathf.RoundToInt( rate * Time.deltaTime );
		if ( this._currentViewerCount > viewer )
		{
			// Falling from 200 to 100 with a 0.02 s frame: rate = -740, the step is round(-14.8) =
			// -15, and subtracting 1 gives 184.
			var decrease = this._currentViewerCount + ( increment - this._kDefaultViewerVariation );
			this._currentViewerCount = Mathf.Max( viewer, decrease );
		}
		else
		{
			var increase = this._currentViewerCount + ( increment + this._kDefaultViewerVariation );
			this._currentViewerCount = Mathf.Min( viewer, increase );
		}

		// show viewer count
		this._txtViewerCount.SetText( this._currentViewerCount.ToString( "N0" ) );
	}


	private System.Collections.IEnumerator VariationProcess( int variation )
	{
		if ( this._viewerVariation == null )
			yield break;
		if ( this._rttrViewerVariation == null )
			yield break;
		if ( this._txtViewerVariation == null )
			yield break;
		// A change of 0 shows no popup.
		if ( variation == 0 )
			yield break;

		var sb = ResourceManager.Instance.StringBuilder;
		if ( sb == null )
			yield break;

		this._viewerVariation.SetActive( true );

		// text
		sb.Length = 0;
		// Positive values get a plus sign and one colour tag. Negative values already carry their
		// minus sign from the format and get another colour.
		if ( variation > 0 )
			sb.AppendFormat( "<#01bf13>+{0:N0}</color>", variation );
		else
			sb.AppendFormat( "<#f13a3a>{0:N0}</color>", variation );
		this._txtViewerVariation.SetText( sb.ToString( ) );


		// animation
		var start = new Vector2( 0.0f, 0.0f );
		var dest = new Vector2( 0.0f, 30.0f );

		var deceleration = 0.0f;
		var gap = 30.0f;
		// Each run resets the position and alpha, so a restarted popup starts again from the
		// bottom at full opacity.
		this._rttrViewerVariation.anchoredPosition = start;
		this._txtViewerVariation.alpha = 1.0f;
		while ( gap > 0.1f )
		{
			deceleration += ( 200.0f * Time.deltaTime );

			// Speed starts near 70 units a second and slows by 200 each second until it bottoms
			// out at 30 after about 0.2 s. The 30-unit rise takes about 0.87 s, while alpha drops
			// 0.5 per second to about 0.57 before the popup is hidden.
			var amount = Mathf.Max( ( 70.0f - deceleration ), 30.0f ) * Time.deltaTime;
			var ap = this._rttrViewerVariation.anchoredPosition;
			// Min caps y at 30, so the gap reaches exactly 0 and the loop ends.
			ap.y = Mathf.Min( ap.y + amount, dest.y );
			gap = Mathf.Abs( ap.y - dest.y );
			this._rttrViewerVariation.anchoredPosition = ap;

			// Alpha
			var alpha = this._txtViewerVariation.alpha;
			this._txtViewerVariation.alpha = Mathf.Max( 0.0f, alpha - 0.5f * Time.deltaTime );

			yield return null;
		}
		this._rttrViewerVariation.anchoredPosition = dest;

		this._viewerVariation.SetActive( false );
	}


	private void UpdateViewerIncrement( float total_increment )
	{
		if ( this._txtViewerIncrement == null )
			return;

		var sb = ResourceManager.Instance.StringBuilder;
		if ( sb == null )
			return;

		sb.Length = 0;
		// F1 keeps one decimal, so 1.26 shows as +1.3/s.
		sb.AppendFormat( "+{0:F1}/s", total_increment );
		this._txtViewerIncrement.SetText( sb.ToString( ) );
	}
#endregion
#region Event Methods
	private void OnEvent( EvntGameUpdateViewer e )
	{
		this.StopCoroutine( "VariationProcess" );
		// The coroutine is started by name so that StopCoroutine with the same name can cancel a
		// popup still running. Each change therefore replaces the popup rather than stacking a new
		// one.
		this.StartCoroutine( "VariationProcess", e.Variation );
	}


	private void OnEvent( EvntGameUpdateViewerIncrement e )
	{
		this.UpdateViewerIncrement( e.TotalIncrement );
	}
#endregion
}
