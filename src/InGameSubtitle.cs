/*
 * A scrolling ticker that alternates between random localized tips and a strip of donation
 * entries. Update moves the active strip left by SubtitleSpeed units per second. Once it is more
 * than its own width plus 100 past the left edge, ProcessChangeMode picks the next content.
 * EvntGameStarChat adds a pooled entry at the next slot and widens the strip. Entries stay for
 * later passes until OnEndGame returns them to the pool. OnStartGame resets the counters and
 * begins with a tip.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

using System.Collections.Generic;
using System.Text;


public class InGameSubtitle : InGameBase
{
	private struct DonationInfo
	{
		public int IconIndex;
		public int Count;

		public DonationInfo(int icon_index, int count)
		{
			IconIndex = icon_index;
			Count = count;
		}
	}

	private enum SubtitleType
	{
		Tip,
		Donation,
	}


	/// <summary>
	/// Number of localized tips; picks are 1 to TipCount inclusive.
	/// </summary>
	public int TipCount = 0;

	public float SubtitleSpeed = 100.0f;
	public float DonationEntryWidth = 200.0f;
	public float DonationEntryPadding = 50.0f;

	private GameObject _subtitle = null;
	private GameObject _donation = null;
	private RectTransform _rttrSubtitle = null;
	private RectTransform _rttrDonation = null;
	private TextMeshProUGUI _txtTitle = null;
	private TextMeshProUGUI _txtSubtitle = null;

	private SubtitleType _mode;
	/// <summary>
	/// Count of donations received; it sets the next entry slot and the strip width, and a value
	/// above 0 enables the donation pass.
	/// </summary>
	private int _donationIndex;
	private int _tipCount;
	private List<GameObject> _donations;



	protected override void Awake()
	{
		base.Awake();

		_donations = new List<GameObject>();

		Transform txt_title = transform.Find("Title/Text");
		if (txt_title != null)
			_txtTitle = txt_title.GetComponent<TextMeshProUGUI>();

		Transform subtitle = transform.Find("Subtitle");
		if (subtitle != null)
		{
			_subtitle = subtitle.gameObject;
			_rttrSubtitle = subtitle as RectTransform;
			_txtSubtitle = subtitle.GetComponent<TextMeshProUGUI>();
		}

		Transform donation = transform.Find("Donation");
		if (donation != null)
		{
			_donation = donation.gameObject;
			_rttrDonation = donation as RectTransform;
		}
	}

	private void Start()
	{
		EventManager.Instance.AddListener<EvntGameStarChat>(OnEvent);
	}

	private void Update()
	{
		UpdateSubtitlePosition();
		CheckEndingSubtitle();
	}


	protected override void Register()
	{
		Common.InGameGUIInfo info = new Common.InGameGUIInfo(gameObject, this);
		UIManager.Instance.RegisterIngameGUI(Common.InGameGUIType.Subtitle, info);
	}

	public override void OnStartGame()
	{
		_donationIndex = 0;
		_tipCount = 0;

		AssignMode(SubtitleType.Tip);
		MakeTipSubtitle();
	}

	public override void OnEndGame()
	{
		if (_donations != null)
		{
			for (int i = 0; i < _donations.Count; ++i)
				ObjectPoolManager.Instance.ReturnGameObject(_donations[i]);
			_donations.Clear();
		}
	}


	/// private
	/// 
	private void AssignMode(SubtitleType mode)
	{
		switch (mode)
		{
			case SubtitleType.Donation:
				if (_txtTitle != null)
					_txtTitle.SetText(ScriptLocalization.Get("InGame/bb_title_donator"));
				if (_donation != null)
					_donation.SetActive(true);
				if (_subtitle != null)
					_subtitle.SetActive(false);
				if (_rttrDonation != null)
					_rttrDonation.anchoredPosition = new Vector2(Screen.width + 100.0f, 0.0f);
				break;
			case SubtitleType.Tip:
				if (_txtTitle != null)
					_txtTitle.SetText(ScriptLocalization.Get("InGame/bb_title_tip"));
				if (_donation != null)
					_donation.SetActive(false);
				if (_subtitle != null)
					_subtitle.SetActive(true);
				if (_rttrSubtitle != null)
					_rttrSubtitle.anchoredPosition = new Vector2(Screen.width + 100.0f, 0.0f);
				// Resetting here means MakeTipSubtitle raises it to 1, so each tip phase shows two
				// tips before a donation pass.
				_tipCount = 0;
				break;
		}
		_mode = mode;
	}

	private void ProcessChangeMode()
	{
		switch (_mode)
		{
			case SubtitleType.Tip:
				// Two tips must have shown and at least one donation must exist; otherwise another
				// tip follows.
				if (_tipCount >= 2 && _donationIndex > 0)
					AssignMode(SubtitleType.Donation);
				else
					MakeTipSubtitle();
				break;
			case SubtitleType.Donation:
				AssignMode(SubtitleType.Tip);
				MakeTipSubtitle();
				break;
		}
	}

	private void MakeTipSubtitle()
	{
		if (_txtSubtitle == null)
			return;

		var sb = ResourceManager.Instance.StringBuilder;
		if (sb == null)
			return;

		// Random.Range with ints excludes the max, so with TipCount 30 it returns 1 to 30; 7
		// becomes key "Tips/tip_007".
		int tip_number = Random.Range(1, TipCount + 1);
		sb.Length = 0;
		sb.AppendFormat("Tips/tip_{0:D3}", tip_number);

		string subtitle = ScriptLocalization.Get(sb.ToString());
		// The width is sized to the text's preferred width, so the exit check in
		// CheckEndingSubtitle uses the real length.
		Vector2 text_size = _txtSubtitle.GetPreferredValues(subtitle);
		if (_rttrSubtitle != null)
		{
			_rttrSubtitle.sizeDelta = new Vector2(text_size.x, _rttrSubtitle.sizeDelta.y);
			_rttrSubtitle.anchoredPosition = new Vector2(Screen.width + 100.0f, 0.0f);
		}
		_txtSubtitle.SetText(subtitle);

		_tipCount++;
	}

	private void UpdateSubtitlePosition()
	{
		switch (_mode)
		{
			case SubtitleType.Donation:
				if (_rttrDonation != null)
				{
					Vector2 position = _rttrDonation.anchoredPosition;
					position.x -= SubtitleSpeed * Time.deltaTime;
					_rttrDonation.anchoredPosition = position;
				}
				break;
			case SubtitleType.Tip:
				if (_rttrSubtitle != null)
				{
					Vector2 position = _rttrSubtitle.anchoredPosition;
					position.x -= SubtitleSpeed * Time.deltaTime;
					_rttrSubtitle.anchoredPosition = position;
				}
				break;
		}
	}

	private void CheckEndingSubtitle()
	{
		RectTransform rttr = _mode == SubtitleType.Donation ? _rttrDonation : _rttrSubtitle;
		if (rttr == null)
			return;

		Vector2 size = rttr.sizeDelta;
		// Content leaves once its right edge is 100 past the left. A 650-wide strip starting at
		// 2020 needs 2770 units, which takes 27.7 s at speed 100.
		if (rttr.anchoredPosition.x < -(size.x + 100.0f))
			ProcessChangeMode();
	}

	private void OnEvent(EvntGameStarChat e)
	{
		GameObject obj = ObjectPoolManager.Instance.GetGameObject("Donation_Entry");
		if (obj == null)
			return;

		RectTransform rttr = obj.transform as RectTransform;

		InGameDonationEntry entry = obj.GetComponent<InGameDonationEntry>();
		if (entry != null)
		{
			entry.IconIndex = e.IconIndex;
			entry.Count = e.Count;
			entry.OnUsed(_rttrDonation);
		}

		if (rttr != null)
		{
			// Slots are laid out left to right: with width 200 and padding 50, index 2 sits at x
			// 450.
			float x = DonationEntryWidth * _donationIndex + DonationEntryPadding;
			rttr.localScale = Vector3.one;
			rttr.anchoredPosition = new Vector2(x, 0.0f);
		}

		if (_donations != null)
			_donations.Add(obj);

		_donationIndex++;
		if (_rttrDonation != null)
		{
			// After the third entry the strip becomes 200 * 3 + 50 = 650 wide, which also extends
			// the exit distance mid-scroll.
			float width = DonationEntryWidth * _donationIndex + DonationEntryPadding;
			_rttrDonation.sizeDelta = new Vector2(width, _rttrDonation.sizeDelta.y);
		}
	}
}
