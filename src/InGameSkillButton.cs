/*
 * A HUD skill button that, when pressed while not active, queues an EvntInputBasciWeapon input
 * event instead of acting directly. The player-side events reply with success, remaining count and
 * duration, and these drive the _activated flag, the "X{n}" count label and a draining timer fill.
 * OnStartGame loads the icon and count from the current vehicle data, or hides the button when the
 * vehicle has no skill. The End phase of the ready process slides the button in from the right.
 * Deactivation or game end clears the flag so the next press is accepted.
 */
using DG.Tweening;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Text;


public class InGameSkillButton : InGameBase, IPointerDownHandler
{
	private RectTransform _rttr = null;
	private Image _imgSkillIcon = null;
	private Image _imgTimer = null;
	private TextMeshProUGUI _txtRemainCount = null;

	/// <summary>
	/// Blocks new presses while true; set from the activation event's Success, cleared by
	/// deactivation and OnEndGame.
	/// </summary>
	private bool _activated;


	protected override void Awake()
	{
		base.Awake();

		_rttr = transform as RectTransform;

		// Each child is looked up by path, and a missing one leaves its field null, so every later
		// use checks it first.
		Transform icon = transform.Find("Icon");
		if (icon != null)
			_imgSkillIcon = icon.GetComponent<Image>();

		Transform timer = transform.Find("Count/Timer");
		if (timer != null)
			_imgTimer = timer.GetComponent<Image>();
		Transform remain_count = transform.Find("Count/Count");
		if (remain_count != null)
			_txtRemainCount = remain_count.GetComponent<TextMeshProUGUI>();

		_activated = false;

		// Handlers are registered once here and are never removed in this class.
		EventManager.Instance.AddListener<EvntGameInGameReadyProcess>(OnEvent);
		EventManager.Instance.AddListener<EvntPlayerActivateBasicWeapon>(OnEvent);
		EventManager.Instance.AddListener<EvntPlayerDeactivateBasicWeapon>(OnEvent);
		EventManager.Instance.AddListener<EvntPlayerUpdateSkillCount>(OnEvent);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// A press only queues input; _activated changes when the activation event arrives, not
		// here.
		if (_activated == false)
		{
			SendWeaponActivationEvent();
		}
	}

	protected override void Register()
	{
		Common.InGameGUIInfo info = new Common.InGameGUIInfo(gameObject, this);
		UIManager.Instance.RegisterIngameGUI(Common.InGameGUIType.SkillButton, info);
	}

	public override void OnStartGame()
	{
		if (_imgSkillIcon == null)
			return;

		// Parks the button at x 170, the same x the slide-in starts from.
		if (_rttr != null)
			_rttr.anchoredPosition = new Vector2(170.0f, 300.0f);

		var vehicle_data = CoreManager.Instance.CurrentVehicleData;
		// A missing vehicle or one without a skill hides the button here, and the ready-phase
		// handler skips it the same way.
		if (vehicle_data == null || vehicle_data.has_skill == false)
		{
			gameObject.SetActive(false);
			return;
		}

		if (_imgSkillIcon != null)
			_imgSkillIcon.sprite = ResourceManager.Instance.GetVehicleSkillIcon(vehicle_data.skill_icon_index);
		if (_imgTimer != null)
			_imgTimer.fillAmount = 0.0f;
		// The label starts at the computed maximum and is lowered by later count events.
		UpdateRemainCount(GameLogicUtility.CalculateMaxSkillCount());
	}

	public override void Enter()
	{
		StartCoroutine(EnterProcess(true));
	}

	public override void OnEndGame()
	{
		_activated = false;
	}

	public void OnTutorialPointerDown(BaseEventData data)
	{
		OnPointerDown(data as PointerEventData);
	}


	/// private
	/// 
	///
	private void UpdateRemainCount(int count)
	{
		if (_txtRemainCount == null)
			return;

		var sb = ResourceManager.Instance.StringBuilder;
		if (sb == null)
			return;

		// The StringBuilder is shared through ResourceManager, so it is cleared before each use.
		sb.Length = 0;
		sb.AppendFormat("X{0}", count);

		_txtRemainCount.SetText(sb.ToString());
	}

	/// <summary>
	/// Slides along x only, from 170 to -30 for enter, with speed 250 plus 400 per second of
	/// elapsed slide. At 60 fps the first step is about (250 + 6.7) * 0.0167 ≈ 4.3 units.
	/// </summary>
	private IEnumerator EnterProcess(bool enter)
	{
		if (_rttr == null)
			yield break;

		Vector2 pos1 = new Vector2(170.0f, 350.0f);
		Vector2 pos2 = new Vector2(-30.0f, 350.0f);

		Vector2 start = enter ? pos1 : pos2;
		Vector2 dest = enter ? pos2 : pos1;

		float acceleration = 0.0f;
		Vector2 position = start;
		_rttr.anchoredPosition = position;
		while (Mathf.Abs(dest.x - position.x) > 0.1f)
		{
			acceleration += 400.0f * Time.deltaTime;
			float amount = (250.0f + acceleration) * Time.deltaTime;

			// Clamping between start and dest stops a large frame step from overshooting, so the
			// 0.1 loop test always ends.
			if (dest.x > start.x)
				position.x = Mathf.Clamp(position.x + amount, start.x, dest.x);
			else
				position.x = Mathf.Clamp(position.x - amount, dest.x, start.x);
			_rttr.anchoredPosition = position;
			yield return null;
		}
		// Snaps exactly to dest, since the loop may stop up to 0.1 short.
		_rttr.anchoredPosition = dest;
	}

	private IEnumerator TimerProcess(float duration)
	{
		float time_elapsed = 0.0f;

		if (_imgTimer != null)
			_imgTimer.fillAmount = 1.0f;

		while (time_elapsed < duration)
		{
			time_elapsed += Time.deltaTime;

			// Fill drains linearly: for a 2 s duration, 1 s in gives ratio 0.5 and fill 0.5.
			// Mathf.Lerp clamps ratio above 1 to a fill of 0.
			float ratio = time_elapsed / duration;
			if (_imgTimer != null)
			{
				_imgTimer.fillAmount = Mathf.Lerp(1.0f, 0.0f, ratio);
			}

			yield return null;
		}

		if (_imgTimer != null)
			_imgTimer.fillAmount = 0.0f;
	}

	private void SendWeaponActivationEvent()
	{
		// Nothing is queued if the pooled event is not available.
		var evt = EventManager.Instance.GetEvent<EvntInputBasciWeapon>();
		if (evt != null)
			EventManager.Instance.QueueEvent(evt);
	}


	/// event
	/// 
	private void OnEvent(EvntGameInGameReadyProcess e)
	{
		var vehicle_data = CoreManager.Instance.CurrentVehicleData;
		if (vehicle_data == null || vehicle_data.has_skill == false)
			return;

		if (e.Phase == EvntGameInGameReadyProcess.PhaseType.End)
		{
			var check_type = Common.UserBehaviourCheckType.Tutorial_Ingame_Skill;
			if (CoreManager.Instance.IsDoneUserBehaviour(check_type) == false)
				UIManager.Instance.ShowTutorial(check_type, true, 1.0f);

			// Stops any slide or timer still running so two slides do not fight over the position.
			StopAllCoroutines();
			StartCoroutine(EnterProcess(true));
		}
	}

	private void OnEvent(EvntPlayerActivateBasicWeapon e)
	{
		_activated = e.Success;
		UpdateRemainCount(e.RemainCount);

		// The timer runs only for a successful activation with a positive duration, so
		// TimerProcess never divides by zero.
		if (e.Duration > 0.0f && e.Success == true)
			StartCoroutine(TimerProcess(e.Duration));
	}

	private void OnEvent(EvntPlayerDeactivateBasicWeapon e)
	{
		_activated = false;
	}

	private void OnEvent(EvntPlayerUpdateSkillCount e)
	{
		UpdateRemainCount(e.AmmoCount);
	}
}
