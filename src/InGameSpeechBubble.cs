/*
 * A pooled chat bubble that, on use, resets its size, stamps the game time as mm:ss and types
 * Script one character every 0.05 s while widening to fit. Once typing ends, whether naturally or
 * through ForceCompleteTyping, it stays for 8 s and then clears Activated. Typing and Activated
 * are read-only for the owner to poll. Script must be set before OnUsed.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using System.Collections;
using System.Text;


public class InGameSpeechBubble : ObjectPoolEntry
{
	[HideInInspector]
	public string Script;

	private RectTransform _rttr = null;
	private TextMeshProUGUI _txtGameTime = null;
	private TextMeshProUGUI _txtScript = null;

	/// <summary>
	/// Size captured in Awake and restored on every reuse, so a wide previous message does not
	/// carry over.
	/// </summary>
	private Vector2 _kDefaultSize = new Vector2();

	private bool _activated;
	private bool _typing;

	readonly float _kActiveDuration = 8.0f;



	public bool Activated
	{
		get { return _activated; }
	}

	public bool Typing
	{
		get { return _typing; }
	}


	protected override void Awake()
	{
		base.Awake();

		_rttr = transform as RectTransform;
		if (_rttr != null)
			_kDefaultSize = _rttr.sizeDelta;

		Transform time = transform.Find("Time");
		if (time != null)
			_txtGameTime = time.GetComponent<TextMeshProUGUI>();

		Transform script = transform.Find("Script");
		if (script != null)
			_txtScript = script.GetComponent<TextMeshProUGUI>();
	}

	public override void OnUsed(Transform parent)
	{
		base.OnUsed(parent);

		_activated = true;

		if (_rttr != null)
			_rttr.sizeDelta = _kDefaultSize;
		if (_txtScript != null)
		{
			_txtScript.SetText(string.Empty);
			_txtScript.ForceMeshUpdate();
		}

		UpdateGameTimeText();

		StartCoroutine(TypeScriptProcess());
	}

	public override void OnReturnToObjectPool()
	{
		base.OnReturnToObjectPool();

		StopAllCoroutines();
	}

	public void ForceCompleteTyping()
	{
		StopAllCoroutines();
		StartCoroutine(ForceCompleteProcess());
	}


	private void UpdateGameTimeText()
	{
		if (_txtGameTime == null)
			return;

		var sb = ResourceManager.Instance.StringBuilder;
		if (sb == null)
			return;

		float time = GameManager.Instance.GameTime;
		// TimeSpan.Minutes drops hours: 125 s shows "02:05", 3700 s shows "01:40".
		System.TimeSpan timespan = System.TimeSpan.FromSeconds(time);

		sb.Length = 0;
		sb.AppendFormat("{0:D2}:{1:D2}", timespan.Minutes, timespan.Seconds);

		_txtGameTime.SetText(sb.ToString());
	}

	private IEnumerator TypeScriptProcess()
	{
		if (_txtScript == null)
			yield break;

		_typing = true;

		// The first character appears one frame after OnUsed.
		yield return null;
		for (int i = 0; i < Script.Length; ++i)
		{
			_txtScript.SetText(Script.Substring(0, i + 1));
			// Width follows text bounds plus 70, capped at 250; bounds of 120 give 190. The first
			// character keeps the default size.
			if (i > 0 && _rttr != null)
			{
				var txt_bounds = _txtScript.bounds;
				float width = Mathf.Min(250.0f, txt_bounds.size.x + 70.0f);
				_rttr.sizeDelta = new Vector2(width, _rttr.sizeDelta.y);
			}

			yield return new WaitForSeconds(0.05f);
		}
		_typing = false;

		_txtScript.SetText(Script);
		yield return new WaitForSeconds(_kActiveDuration);

		_activated = false;
	}

	private IEnumerator ForceCompleteProcess()
	{
		_typing = false;

		if (_txtScript != null)
			_txtScript.SetText(Script);

		if (_rttr != null)
		{
			// Estimates width from character count instead of measured bounds: 12 characters give
			// 10 * 12 + 110 = 230.
			float width = 10.0f * Script.Length + 110.0f;
			_rttr.sizeDelta = new Vector2(width, _rttr.sizeDelta.y);
		}

		yield return new WaitForSeconds(_kActiveDuration);

		_activated = false;
	}
}
