/*
 * A pre-game countdown overlay driven by EvntGameInGameReadyProcess. OnStartGame fades the
 * background in and hides the countdown and the "Live" object. During InProgress, once the
 * rounded-up remaining time is 5 or less, the countdown slides in from the right. Its text then
 * shows a localized format with a highlighted number and plays a tick sound for each new second.
 * On End, counting stops, the background fades out, and the countdown slides away. After half a
 * second the "Live" object replaces the background.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

using System.Collections;
using System.Text;


public class InGameStartMessage : InGameBase
{
	private GameObject _background = null;
	private GameObject _countdown = null;
	private GameObject _live = null;
	private RectTransform _rttrCountdown = null;
	private Image _imgBackground = null;
	private TextMeshProUGUI _txtCountdown = null;

	/// <summary>
	/// Last second shown; reset to -1 by OnStartGame so the first real value always differs.
	/// </summary>
	private int _currentRemainSeconds;

	private bool _counting;

	readonly int _kMessageStartSecond = 5;


	protected override void Awake()
	{
		base.Awake();

		Transform cd = transform.Find("Countdown");
		if (cd != null)
		{
			_countdown = cd.gameObject;
			_rttrCountdown = cd as RectTransform;
			_txtCountdown = cd.GetComponent<TextMeshProUGUI>();
		}
		Transform bg = transform.Find("Background");
		if (bg != null)
		{
			_background = bg.gameObject;
			_imgBackground = bg.GetComponent<Image>();
		}
		Transform live = transform.Find("Live");
		if (live != null)
			_live = live.gameObject;

		EventManager.Instance.AddListener<EvntGameInGameReadyProcess>(OnEvent);
	}


	/// private
	/// 
	private void UpdateRemainTimeText(int time)
	{
		if (_txtCountdown == null)
			return;
		// Skipping a repeated second keeps the text and the tick sound to once per second.
		if (_currentRemainSeconds == time)
			return;
		if (_counting == false)
			return;

		_currentRemainSeconds = time;

		string format = ScriptLocalization.Get("InGame/start_message");
		if (string.IsNullOrEmpty(format))
			return;

		var sb = ResourceManager.Instance.StringBuilder;
		if (sb == null)
			return;
		
		sb.Length = 0;
		// The number is wrapped in TextMeshPro rich-text size and color tags, then substituted for
		// "{VALUE}" in the localized format.
		sb.AppendFormat("<size=+15><color=#e98c22>{0}</color></size>", time);

		_txtCountdown.SetText(format.Replace("{VALUE}", sb.ToString()));

		MasterAudio.PlaySoundAndForget("GUI_Ingame_Count");
	}

	private IEnumerator SlideCountDownProcess(bool enter)
	{
		if (_countdown == null)
			yield break;
		if (_rttrCountdown == null)
			yield break;

		// Slides x between 330 and -10 with speed 250 plus 600 per second of elapsed slide,
		// clamped so it cannot overshoot.
		Vector2 pos1 = new Vector2(330.0f, -140.0f);
		Vector2 pos2 = new Vector2(-10.0f, -140.0f);

		Vector2 start = enter ? pos1 : pos2;
		Vector2 dest = enter ? pos2 : pos1;

		float acceleration = 0.0f;
		Vector2 position = start;
		_countdown.SetActive(true);
		_rttrCountdown.anchoredPosition = position;
		while (Mathf.Abs(dest.x - position.x) > 0.1f)
		{
			acceleration += 600.0f * Time.deltaTime;
			float amount = (250.0f + acceleration) * Time.deltaTime;

			if (dest.x > start.x)
				position.x = Mathf.Clamp(position.x + amount, start.x, dest.x);
			else
				position.x = Mathf.Clamp(position.x - amount, dest.x, start.x);
			_rttrCountdown.anchoredPosition = position;
			yield return null;
		}
		_rttrCountdown.anchoredPosition = dest;
		// A slide-out hides the countdown once it is off to the right; a slide-in leaves it shown.
		_countdown.SetActive(enter);
	}

	private IEnumerator LiveProcess()
	{
		// The 1 s background fade runs alongside the slide-out, which is awaited before the 0.5 s
		// pause.
		if (_imgBackground != null)
			_imgBackground.CrossFadeAlpha(0.0f, 1.0f, false);

		yield return StartCoroutine(SlideCountDownProcess(false));

		yield return new WaitForSeconds(0.5f);

		if (_background != null)
			_background.SetActive(false);
		if (_live != null)
			_live.SetActive(true);
	}


	protected override void Register()
	{
		Common.InGameGUIInfo info = new Common.InGameGUIInfo(gameObject, this);
		UIManager.Instance.RegisterIngameGUI(Common.InGameGUIType.StartMessage, info);
	}

	public override void OnStartGame()
	{
		_currentRemainSeconds = -1;
		_counting = false;

		if (_background != null)
			_background.SetActive(true);
		if (_imgBackground != null)
		{
			// Alpha is forced to 0 first, so the 0.5 s fade always starts from transparent.
			_imgBackground.canvasRenderer.SetAlpha(0.0f);
			_imgBackground.CrossFadeAlpha(1.0f, 0.5f, false);
		}
		if (_countdown != null)
			_countdown.SetActive(false);
		if (_live != null)
			_live.SetActive(false);
	}

	public override void OnEndGame()
	{

	}


	/// event
	/// 
	private void OnEvent(EvntGameInGameReadyProcess e)
	{
		switch (e.Phase)
		{
			case EvntGameInGameReadyProcess.PhaseType.InProgress:
				// Rounding up makes 4.3 s read as 5 and 4.0 s as 4.
				int remain_time = Mathf.CeilToInt(e.InProgressTime);
				if (_counting == false && remain_time <= _kMessageStartSecond)
				{
					// _counting is set before UpdateRemainTimeText, whose guard would otherwise
					// drop this first value.
					_counting = true;
					StartCoroutine(SlideCountDownProcess(true));
				}
				UpdateRemainTimeText(remain_time);
				break;
			case EvntGameInGameReadyProcess.PhaseType.End:
				// Clearing _counting makes any later InProgress text update a no-op.
				_counting = false;
				StartCoroutine(LiveProcess());
				break;
		}
	}
}
