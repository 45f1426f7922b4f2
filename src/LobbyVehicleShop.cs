/*
 * Runs the lobby vehicle shop: buying a box (paid or free), handing off to an animator through
 * events, and then animating per-rarity weight scores and a stacked bar graph. ActivatePickMachine
 * asks for confirmation once the free draw is used up. BuyVehicleShopBox then records the current
 * weights, draws a vehicle and hides the menu. The box-open event moves the control panel to its
 * proceed state, and FinalizePickProcess starts ChangeProbProcess, which animates the graph and
 * each rarity's score from the recorded weights to the new ones. The _scores dictionary, filled
 * once in Awake, holds each rarity's UI parts and previous weight, and the _onGraphProcess flag
 * links the graph coroutine to the one that waits for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using Common;
using DarkTonic.MasterAudio;
using GameDataEditor;
using TMPro;
using UnityEngine.UI;
using Vectrosity;
using MysterySquiggle.Utils;

/// <summary>
/// There are three state between user input to show result.
///
/// "buy" botton clicked => attempt to buy box
///     succeed  => go next step
///     fail     => modal popup for failure of purchase
///
/// loading data for update score
///
/// display score with animation (during animation, user always can press the box open)
///
/// "OpenBox" button clicked => box oepn
///
/// </summary>
public class LobbyVehicleShop : LobbyMenu
{
	/// <summary>
	/// Child "Menu" of this object. It is visible while the shop waits or calculates and hidden
	/// while the box animation plays; every use null-checks it.
	/// </summary>
	private GameObject _menu = null;

	// logics
	private GameObject _purchaseButton = null;
	private GameObject _proceedButton = null;
	private GameObject _busyMessage = null;
	/// <summary>
	/// Its sizeDelta.x is the full bar length that all the graph point positions are measured
	/// against.
	/// </summary>
	private RectTransform _rttrGraph = null;
	private TextMeshProUGUI _txtPurchaseButton = null;
	private TextMeshProUGUI _txtBusyMessage = null;
	/// <summary>
	/// Its line's points2 hold one point per rarity index, and each point's x is the cumulative
	/// boundary of that rarity's segment.
	/// </summary>
	private VectorObject2D _graph = null;
	/// <summary>
	/// Filled in InitializeScores. It stays empty if the shared StringBuilder or the canvas is
	/// missing, and then every GetScoreInfo call fails and the score code does nothing.
	/// </summary>
	private Dictionary<Rarity, ScoreInfo> _scores = null;
	/// <summary>
	/// True only while ChangeGraphProcess is moving points. ChangeProbProcess waits on it, and
	/// InitiateProbGauge clears it because StopAllCoroutines in OnExit can stop the graph midway
	/// with the flag still set.
	/// </summary>
	private bool _onGraphProcess = false;

	/// <summary>
	/// Convenient struct
	/// </summary>
	struct ScoreInfo
	{
		/// <summary>
		/// ScoreInfo is a struct, so GetScoreInfo returns a copy. A changed field such as
		/// PrevWeight must be written back with SetScoreInfo, while the component references in the
		/// copy still point at the same scene objects.
		/// </summary>
		public GameObject Variation;
		public RectTransform RttrVariation;
		public TextMeshProUGUI TxtVariation;
		public TextMeshProUGUI TxtScore;
		/// <summary>
		/// Weight before the latest draw. RecordPrevProbabilities sets it, and ChangeScoreProcess
		/// uses it as the starting count.
		/// </summary>
		public int PrevWeight;
	}
	
	/// <summary>
	/// Caches scene references once. Later methods null-check them, so a missing object only
	/// disables its own part of the UI.
	/// </summary>
	void Awake()
	{
		Transform menu = transform.Find("Menu");
		if(menu != null)
			_menu = menu.gameObject;
		
		InitializeControlPanel();
		InitializeScores();
	}
	
	void Start()
	{
		// The box-open event comes from the animator and is handled by OnEvent.
		EventManager.Instance.AddListener<EvntLobbyVehicleShopBoxOpen>(OnEvent);
	}

	public override LobbyMenuType GetMenuType()
	{
		return LobbyMenuType.VehicleShop;
	}

	public override void OnEnter()
	{
		// when this menu start
		if(_menu != null)
			_menu.SetActive(true);

		// Entering resets the panel to waiting, snaps the graph to the current weights without
		// animation, and hides any leftover variation labels.
		SetControlPanelState(1);
		InitiateProbGauge();
		ClearVariations();
	}
	
	public override void OnExit()
	{
		// when close this menu
		if(_menu != null)
			_menu.SetActive(false);
		
		StopAllCoroutines();
		
		// Only ChangeProbProcess stops this sound, at its end, so stopping the coroutines above
		// would otherwise leave it playing.
		MasterAudio.StopAllOfSound("VehicleShop_Calculation");
	}

	public void ActivatePickMachine()
	{
		UserBehaviourCheckType bhv = UserBehaviourCheckType.VehicleShop_FreeDraw;
		// Once the free-draw behaviour is done, a draw costs Globals.VehicleShopPrice and needs
		// confirmation; before that, the free draw starts at once.
		if(CoreManager.Instance.IsDoneUserBehaviour(bhv) == true)
		{
			StringBuilder sb = ResourceManager.Instance.StringBuilder;
			
			string text = ScriptLocalization.Get("Lobby/vs_box_purchase");
			
			if(sb != null)
			{
				// The builder is shared. Every use clears Length first and reads ToString before
				// any other code writes to it.
				sb.Length = 0;
				sb.AppendFormat("<sprite=0><size=+3><#1fa58f>{0}</color></size>", Globals.VehicleShopPrice);
				
				// The "{VALUE}" placeholder in the localized text is replaced by the price markup;
				// if the builder is missing, the text keeps the placeholder.
				text = text.Replace("{VALUE}", sb.ToString());
			}
			
			UnityAction acceptCallback = () => { BuyVehicleShopBox(false); };
			UnityAction cancelCallback = () => { };
			
			UIManager.Instance.ShowModalPanel(text, acceptCallback, cancelCallback);
		}
		else
		{
			BuyVehicleShopBox(true);
		}
	}
	
	/// <summary>
	/// Shows the menu hidden in BuyVehicleShopBox, enters the calculating state and starts
	/// ChangeProbProcess, which returns the panel to state 1 when it finishes.
	/// </summary>
	public void FinalizePickProcess()
	{
		// send event to trigger useful behaviours
		SendFinalizeEvent();

		ShowMenu();
		SetControlPanelState(4);
		StartCoroutine(ChangeProbProcess());
	}
	
	private void BuyVehicleShopBox(bool free)// attempt to buy vehicle box - Step 1
	{
		if(CoreManager.Instance.RequestBuyVehicleBox() == true)
		{
			// The busy state hides the purchase button, so no second purchase can start while this
			// one is being handled.
			SetControlPanelState(2);

			// Weights are recorded before RandomPickForVehicleShop, so ChangeScoreProcess can
			// later show the difference between the pre-draw weights and whatever the draw leaves.
			RecordPrevProbabilities();
			GDEVehicleData draw = CoreManager.Instance.RandomPickForVehicleShop(free);
			if(draw != null)
			{
				SendPickMachineActivateEvent();
				// The menu stays hidden during the box animation and is shown again in
				// FinalizePickProcess.
				HideMenu();

				CoreManager.Instance.CompleteAchievement("ach_first_vehicle_shop");
			}
		}
		else
		{
			string msg = "Lobby/modal_not_enough_star";
			// The localized text holds literal backslash-n sequences, which are turned into real
			// line breaks; the OK button opens the shop panel.
			string text = ScriptLocalization.Get(msg).Replace("\\n", "\n");
			
			UnityAction okAction = () => { UIManager.Instance.ShowShopPanel(); };
			UnityAction cancelAction = () => { };
			
			UIManager.Instance.ShowModalPanel(text, okAction, cancelAction);
		}
	}
	
	private void InitializeControlPanel()
	{
		// Absolute scene path. If it is not found, every control field stays null and
		// SetControlPanelState changes nothing visible.
		GameObject controlPanel = GameObject.Find("/BaseCamp/Rooms/Vehicle Shop/Canvas/Control Panel");
		if(controlPanel == null || controlPanel.transform == null)
			return;
		
		Transform trPurchaseButton = controlPanel.transform.Find("Purchase Button");
		if(trPurchaseButton != null)
			_purchaseButton = trPurchaseButton.gameObject;
		
		Transform trTxtPurchaseButton = controlPanel.transform.Find("Purchase Button/Text");
		if(trTxtPurchaseButton != null)
			_txtPurchaseButton = trTxtPurchaseButton.GetComponent<TextMeshProUGUI>();
		
		Transform trProceedButton = controlPanel.transform.Find("Proceed Button");
		if(trProceedButton != null)
			_proceedButton = trProceedButton.gameObject;
		
		Transform trBusyMessage = controlPanel.transform.Find("Busy Message");
		if(trBusyMessage != null)
		{
			_busyMessage = trBusyMessage.gameObject;
			// The busy message object also carries its own text component.
			_txtBusyMessage = trBusyMessage.GetComponent<TextMeshProUGUI>();
		}
	}
	
	/// <summary>
	/// States: 1 waits for a purchase, 2 waits on the purchase request, 3 offers the proceed
	/// button, 4 shows the calculation; other values are ignored. BuyVehicleShopBox sets 2, OnEvent
	/// sets 3, FinalizePickProcess sets 4, and OnEnter or the end of ChangeProbProcess sets 1.
	/// </summary>
	private void SetControlPanelState(int state)
	{
		switch(state)
		{
		case 1 : // waiting
			{
				if(_purchaseButton != null)
					_purchaseButton.SetActive(true);
				
				if(_proceedButton != null)
					_proceedButton.SetActive(false);
				
				if(_busyMessage != null)
					_busyMessage.SetActive(false);
				
				StringBuilder sb = ResourceManager.Instance.StringBuilder;
				
				if(_txtPurchaseButton != null && sb != null)
				{
					// The same price-or-free rule is repeated in OnModifyLocalizationPurchase.
					UserBehaviourCheckType bhv = UserBehaviourCheckType.VehicleShop_FreeDraw;
					if(CoreManager.Instance.IsDoneUserBehaviour(bhv) == true)
					{
						int purchasePrice = Globals.VehicleShopPrice;
						
						sb.Length = 0;
						sb.AppendFormat("<sprite=0> {0}", purchasePrice);
					}
					else
					{
						string strFree = ScriptLocalization.Get("Common/free");
						
						sb.Length = 0;
						sb.AppendFormat("{0}", strFree);
					}

					_txtPurchaseButton.SetText(sb.ToString());
				}
			}
			break;
		case 2 : // requested to buy and waiting for response
			{
				if(_purchaseButton != null)
					_purchaseButton.SetActive(false);
				
				if(_proceedButton != null)
					_proceedButton.SetActive(false);
				
				if(_busyMessage != null)
					_busyMessage.SetActive(true);
				
				if(_txtBusyMessage != null)
					_txtBusyMessage.SetText(ScriptLocalization.Get("Lobby/vs_in_progress"));
			}
			break;
		case 3 : // standing buffor area
			{
				if(_purchaseButton != null)
					_purchaseButton.SetActive(false);
				
				if(_proceedButton != null)
					_proceedButton.SetActive(true);
				
				if(_busyMessage != null)
					_busyMessage.SetActive(false);
			}
			break;
		case 4 : // calculating change of probabilities
			{
				if(_purchaseButton != null)
					_purchaseButton.SetActive(false);
				
				if(_proceedButton != null)
					_proceedButton.SetActive(false);
				
				if(_busyMessage != null)
					_busyMessage.SetActive(true);
				
				if(_txtBusyMessage != null)
					_txtBusyMessage.SetText(ScriptLocalization.Get("Lobby/vs_calc_score"));
			}
			break;
		default :
			{
				break;
			}
		}
	}
	
	private void InitializeScores()
	{
		_scores = new Dictionary<Rarity, ScoreInfo>();
		
		StringBuilder sb = ResourceManager.Instance.StringBuilder;
		
		if(sb == null)
			return;
		
		GameObject canvas = GameObject.Find("/BaseCamp/Rooms/Vehicle Shop/Canvas");
		if(canvas == null || canvas.transform == null)
			return;
		
		// Graph
		Transform trGraph = canvas.transform.Find("Graph");
		if(trGraph != null)
		{
			_rttrGraph = trGraph.transform as RectTransform;
			_graph = trGraph.GetComponent<VectorObject2D>();
		}
		
		// Score and variations
		for(int i = (int)Rarity.Common; i <= (int)Rarity.Myth; ++i)
		{
			Rarity rarity = GameLogicUtility.ConvertToRarity(i);
			
			ScoreInfo info = new ScoreInfo();
			
			sb.Length = 0;
			// The path comes from the rarity's name, for example "Texts/Epic". Score texts are
			// looked up under the canvas, while variation labels are looked up under this object's
			// Menu.
			sb.AppendFormat("Texts/{0}", rarity);

			Transform trTxtScore = canvas.transform.Find(sb.ToString());
			if(trTxtScore != null)
			{
				info.TxtScore = trTxtScore.GetComponent<TextMeshProUGUI>();
			}
			
			sb.Length = 0;
			sb.AppendFormat("Menu/Variations/{0}", rarity);

			Transform trVariation = transform.Find(sb.ToString());
			if(trVariation != null)
			{
				info.Variation = trVariation.gameObject;
				info.RttrVariation = trVariation.transform as RectTransform;
				info.TxtVariation = trVariation.GetComponent<TextMeshProUGUI>();
			}
			
			_scores.Add(rarity, info);
		}
	}
	
	private void InitiateProbGauge()
	{
		if(_graph == null)
			return;
		
		if(_graph.vectorLine == null)
			return;
		
		if(_graph.vectorLine.points2 == null)
			return;
		
		if(_rttrGraph == null)
			return;

		// Every weight is divided by this total, so a total of zero or less leaves the graph and
		// the score texts unchanged.
		int total = CoreManager.Instance.CalculateVehicleShopTotalWeight();
		if(total <= 0)
			return;

		Vector2 sizeMax = _rttrGraph.sizeDelta;
		
		List<Vector2> points = _graph.vectorLine.points2;
		
		float destination = 0.0f;
		float ratio = 0.0f;
		
		for(int i = (int)Rarity.Common; i <= (int)Rarity.Myth; ++i)
		{
			Rarity r = GameLogicUtility.ConvertToRarity(i);
			int w = CoreManager.Instance.GetVehicleShopWeight(r);
			
			// Clamping keeps any single segment from exceeding the full bar width.
			ratio = Mathf.Clamp01((float)w / total);
			
			// Boundaries add up. With a width of 400, weights 40, 30, 20, 8 and 2, and a total of
			// 100, the points land at 160, 280, 360, 392 and 400.
			destination += sizeMax.x * ratio;
			
			ScoreInfo info;
			if(GetScoreInfo(r, out info) == true)
			{
				if(info.TxtScore != null)
				{
					info.TxtScore.SetText(w.ToString());
				}
			}
			
			// A missing point is skipped, but that rarity's score text has already been set above.
			if(points.Count > i)
			{
				Vector2 pt = points[i];
				pt.x = destination;
				
				points[i] = pt;
			}
		}
		
		_graph.vectorLine.Draw();
		
		// Clearing the flag here lets the next ChangeGraphProcess run after a coroutine was
		// stopped midway.
		_onGraphProcess = false;
	}
	
	private void RecordPrevProbabilities()
	{
		for(int i = (int)Rarity.Common; i <= (int)Rarity.Myth; ++i)
		{
			Rarity r = GameLogicUtility.ConvertToRarity(i);
			
			int w = CoreManager.Instance.GetVehicleShopWeight(r);
			
			ScoreInfo info;
			if(GetScoreInfo(r, out info) == false)
				continue;
			
			info.PrevWeight = w;
			SetScoreInfo(r, info);
		}
	}
	
	/// <summary>
	/// On a missing dictionary or key it returns false with a default ScoreInfo, and callers skip
	/// that rarity.
	/// </summary>
	private bool GetScoreInfo(Rarity rarity, out ScoreInfo info)
	{
		info = new ScoreInfo();
		
		if(_scores == null)
			return false;
		
		if(_scores.TryGetValue(rarity, out info) == false)
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Only overwrites rarities already added in InitializeScores and never adds new keys.
	/// </summary>
	private void SetScoreInfo(Rarity rarity, ScoreInfo info)
	{
		if(_scores == null)
			return;
		
		if(_scores.ContainsKey(rarity) == false)
			return;
		
		_scores[rarity] = info;
	}
	
	/// <summary>
	/// Returns each variation label to y 0, full alpha and "0", then hides it, so the next
	/// animation starts from rest.
	/// </summary>
	private void ClearVariations()
	{
		for(int i = (int)Rarity.Common; i <= (int)Rarity.Myth; ++i)
		{
			Rarity r = GameLogicUtility.ConvertToRarity(i);
			
			ScoreInfo info;
			if(GetScoreInfo(r, out info) == false)
				continue;
			
			if(info.RttrVariation != null)
			{
				Vector2 anchoredPosition = info.RttrVariation.anchoredPosition;
				
				info.RttrVariation.anchoredPosition = new Vector2(anchoredPosition.x, 0.0f);
			}
			
			if(info.TxtVariation != null)
			{
				info.TxtVariation.alpha = 1.0f;
				info.TxtVariation.SetText("0");
			}
			
			if(info.Variation != null)
			{
				info.Variation.SetActive(false);
			}
		}
	}
	
	private void ShowMenu()
	{
		if(_menu != null)
			_menu.SetActive(true);
	}
	
	private void HideMenu()
	{
		if(_menu != null)
			_menu.SetActive(false);
	}
	
	private IEnumerator ChangeProbProcess()
	{
		// sound : calculating...
		MasterAudio.PlaySoundAndForget("VehicleShop_Calculation");
		
		// The graph starts first, and StartCoroutine runs it up to its first yield, so
		// _onGraphProcess is already set before the wait loop below checks it.
		StartCoroutine(ChangeGraphProcess());

		// Score animations start 0.35 s apart. Each lasts 2 s, so later ones can still be playing
		// when the panel returns to state 1.
		StartCoroutine(ChangeScoreProcess(Rarity.Common));
		yield return new WaitForSeconds(0.35f);

		StartCoroutine(ChangeScoreProcess(Rarity.Rare));
		yield return new WaitForSeconds(0.35f);

		StartCoroutine(ChangeScoreProcess(Rarity.Epic));
		yield return new WaitForSeconds(0.35f);

		StartCoroutine(ChangeScoreProcess(Rarity.Legendary));
		yield return new WaitForSeconds(0.35f);

		StartCoroutine(ChangeScoreProcess(Rarity.Myth));
		yield return new WaitForSeconds(0.35f);
		
		while(_onGraphProcess == true)
		{
			yield return null;
		}
		
		SetControlPanelState(1);

		MasterAudio.StopAllOfSound("VehicleShop_Calculation");
	}
	
	private IEnumerator ChangeGraphProcess()
	{
		// A second call while one is running exits at once and leaves the running one to finish.
		if(_onGraphProcess == true)
			yield break;

		if(_graph == null)
			yield break;
		
		if(_graph.vectorLine == null)
			yield break;
		
		if(_graph.vectorLine.points2 == null)
			yield break;
		
		if(_rttrGraph == null)
			yield break;
		
		int total = CoreManager.Instance.CalculateVehicleShopTotalWeight();
		if(total <= 0)
			yield break;

		_onGraphProcess = true;
		
		// Each point starts at 60 units per second and speeds up by 40 per second, so after 0.5 s
		// it moves at 80. The acceleration resets for every point, so the points move one after
		// another.
		const float kAcceleration = 40.0f;
		const float kSpeed = 60.0f;

		Vector2 sizeMax = _rttrGraph.sizeDelta;

		List<Vector2> points = _graph.vectorLine.points2;
		
		float destination = 0.0f;
		float ratio = 0.0f;

		for(int i = (int)Rarity.Common; i <= (int)Rarity.Myth; ++i)
		{
			if(points.Count <= i)
				break;

			Rarity r = GameLogicUtility.ConvertToRarity(i);
			int w = CoreManager.Instance.GetVehicleShopWeight(r);
			
			ratio = Mathf.Clamp01((float)w / total);
			
			destination += sizeMax.x * ratio;

			float acceleration = 0.0f;

			Vector2 pt = points[i];
			
			// Stops within 0.1 of the target, then snaps exactly to it after the loop; clamping
			// delta to the remaining gap keeps a step from overshooting.
			while(Mathf.Abs(destination - pt.x) > 0.1f)
			{
				acceleration += (kAcceleration) * Time.deltaTime;
				
				float amount = (kSpeed + acceleration) * Time.deltaTime;
				float delta = Mathf.Min(Mathf.Abs(pt.x - destination), amount);
				
				if(destination > pt.x)
				{
					points[i] = new Vector2(pt.x + delta, pt.y);
				}
				else
				{
					points[i] = new Vector2(pt.x - delta, pt.y);
				}
				
				_graph.vectorLine.Draw();
				
				// points[i] was replaced by a new Vector2, so it is read again before the next
				// frame.
				pt = points[i];

				yield return null;
			}
			
			points[i] = new Vector2(destination, pt.y);
			
			_graph.vectorLine.Draw();
		}
		
		_onGraphProcess = false;
	}
	
	private IEnumerator ChangeScoreProcess(Rarity rarity)
	{
		ScoreInfo info;
		if(GetScoreInfo(rarity, out info) == false)
			yield break;

		StringBuilder sb = ResourceManager.Instance.StringBuilder;

		int current = info.PrevWeight;
		int to = CoreManager.Instance.GetVehicleShopWeight(rarity);
		
		if(info.Variation != null)
		{
			info.Variation.SetActive(true);
		}
		
		if(info.RttrVariation != null)
		{
			Vector2 anchoredPosition = info.RttrVariation.anchoredPosition;
			
			info.RttrVariation.anchoredPosition = new Vector2(anchoredPosition.x, 0.0f);
		}
		
		// Any weight that did not rise, including an unchanged one, shows "RESET"; a rise shows
		// the difference, for example 120 to 150 shows "+30".
		if(current >= to)
		{
			if(info.TxtVariation != null)
			{
				info.TxtVariation.alpha = 1.0f;
				info.TxtVariation.SetText("RESET");
			}
		}
		else
		{
			if(info.TxtVariation != null && sb != null)
			{
				sb.Length = 0;
				sb.AppendFormat("+{0}", (to - current).ToString());

				info.TxtVariation.alpha = 1.0f;
				info.TxtVariation.SetText(sb.ToString());
			}
		}
		
		// Over 2 s, the label grows from 0.7 to 1.4 scale in 0.15 s and settles to 1.0 in 0.08 s.
		// From 0.3 s it rises up to 28 units, and from 0.8 s it fades at 1.5 alpha per second,
		// clear near 1.47 s.
		float timeElapsed = 0.0f;
		float duration = 2.0f;
		int defaultVariation = 5;

		const float kStartScale = 0.7f;
		const float kExpandScale = 1.4f;
		const float kExpandDuration = 0.15f;
		const float kContractScale = 1.0f;
		const float kContractDuration = 0.08f;
		const float kMoveDistance = 28.0f;
		
		int step = 0;
		float vratio = 0.0f;
		
		float deceleration = 0.0f;
		float moveDistance = 0.0f;
		
		while(timeElapsed < duration)
		{
			timeElapsed += Time.deltaTime;

			if(step == 0)
			{
				vratio += Time.deltaTime * (1.0f / kExpandDuration);
				
				float scale = Mathf.Lerp(kStartScale, kExpandScale, vratio);
				if(vratio < 1.0f)
				{
					if(info.RttrVariation != null)
					{
						info.RttrVariation.localScale = Vector3.one * scale;
					}
				}
				else
				{
					if(info.RttrVariation != null)
					{
						info.RttrVariation.localScale = Vector3.one * kExpandScale;
					}
					
					// vratio is reset so the contraction interpolates from 0. Once step passes 1,
					// scaling stops.
					vratio = 0.0f;
					++step;
				}
			}
			else if(step == 1)
			{
				vratio += Time.deltaTime * (1.0f / kContractDuration);
				
				float scale = Mathf.Lerp(kExpandScale, kContractScale, vratio);
				if(vratio < 1.0f)
				{
					if(info.RttrVariation != null)
					{
						info.RttrVariation.localScale = Vector3.one * scale;
					}
				}
				else
				{
					if(info.RttrVariation != null)
					{
						info.RttrVariation.localScale = Vector3.one * kContractScale;
					}
					
					++step;
				}
			}
			
			if(timeElapsed > 0.3f)
			{
				if(moveDistance < kMoveDistance)
				{
					// Rise speed starts at 40 and falls by 80 per second to a floor of 25, which
					// it reaches after about 0.19 s. clampedRise stops the label at exactly 28,
					// while moveDistance adds the unclamped rise only to end the motion.
					deceleration += Time.deltaTime * 80.0f;
					
					float rise = Mathf.Max(40.0f - deceleration, 25.0f) * Time.deltaTime;
					float clampedRise = rise;
					
					if(rise > kMoveDistance - moveDistance)
					{
						clampedRise = kMoveDistance - moveDistance;
					}
					moveDistance += rise;
					
					if(info.RttrVariation != null)
					{
						info.RttrVariation.anchoredPosition += new Vector2(0.0f, clampedRise);
					}
				}
			}
			
			if(timeElapsed > 0.8f)
			{
				if(info.TxtVariation != null)
				{
					if(info.TxtVariation.alpha > 0.01f)
					{
						float alpha = info.TxtVariation.alpha;
						float fade = 1.5f * Time.deltaTime;
						
						info.TxtVariation.alpha = Mathf.Max(0.0f, alpha - fade);
					}
				}
			}

			if(current != to)
			{
				// The per-second rate grows with the remaining gap (gap * 3.5 + 5), and
				// defaultVariation adds a fixed 5 per frame. For example, with a gap of 100 at 60 fps, the increment is
				// round(355/60) = 6, so the count advances about 11 per frame.
				float rate = (to - current) * 3.5f + 5.0f;
				int increment = Mathf.RoundToInt(rate * Time.deltaTime);

				// This branch is reached only when the weight fell. Here increment is at most 0
				// because rate is negative, so the value steps down by at least 5 per frame
				// and is floored at to, as the rising count is capped at it.
				if(current > to)
				{
					current = Mathf.Max(to, current + (increment - defaultVariation));
				}
				else
				{
					current = Mathf.Min(to, current + (increment + defaultVariation));
				}
				
				if(info.TxtScore != null)
				{
					info.TxtScore.SetText(current.ToString());
				}
			}
			
			yield return null;
		}
		
		// The label is hidden at the end, and the score text keeps the last count it was given.
		if(info.Variation != null)
		{
			info.Variation.SetActive(false);
		}
	}

	/// <summary>
	/// Rebuilds the purchase label in the current language with the same price-or-free rule as
	/// state 1. It does nothing while Localize.MainTranslation is empty, and afterwards writes the
	/// label text into it.
	/// </summary>
	public void OnModifyLocalizationPurchase()
	{
		if(string.IsNullOrEmpty(Localize.MainTranslation) == true)
			return;

		StringBuilder sb = ResourceManager.Instance.StringBuilder;
		if(sb == null)
			return;

		if(_txtPurchaseButton != null && sb != null)
		{
			UserBehaviourCheckType bhv = UserBehaviourCheckType.VehicleShop_FreeDraw;
			if(CoreManager.Instance.IsDoneUserBehaviour(bhv) == true)
			{
				int purchasePrice = Globals.VehicleShopPrice;

				sb.Length = 0;
				sb.AppendFormat("<sprite=0> {0}", purchasePrice);
			}
			else
			{
				string strFree = ScriptLocalization.Get("Common/free");
					
				sb.Length = 0;
				sb.AppendFormat("{0}", strFree);
			}

			_txtPurchaseButton.SetText(sb.ToString());
		}
		
		Localize.MainTranslation = sb.ToString();
	}

	private void SendPickMachineActivateEvent()
	{
		// Each sender takes an event object from EventManager and queues it; if GetEvent returns
		// null, nothing is sent.
		EvntLobbyVehicleShopActivate evnt = EventManager.Instance.GetEvent<EvntLobbyVehicleShopActivate>();
		if(evnt == null)
			return;
		
		EventManager.Instance.QueueEvent(evnt);
	}
	
	private void SendVehiclePickResultEvent()
	{
		EvntLobbyVehicleShopResult evnt = EventManager.Instance.GetEvent<EvntLobbyVehicleShopResult>();
		if(evnt == null)
			return;
		
		// The result event carries CoreManager's PickedVehicleData at the moment the box opens.
		evnt.PickedVehicleData = CoreManager.Instance.PickedVehicleData;
		
		EventManager.Instance.QueueEvent(evnt);
	}

	private void SendFinalizeEvent()
	{
		EvntLobbyVehicleShopFinalize evnt = EventManager.Instance.GetEvent<EvntLobbyVehicleShopFinalize>();
		if(evnt == null)
			return;
		
		EventManager.Instance.QueueEvent(evnt);
	}
	
	/// <summary>
	/// User event handle from animator
	/// </summary>
	private void OnEvent(EvntLobbyVehicleShopBoxOpen e)
	{
		// The result is announced first, then the proceed button is offered.
		SendVehiclePickResultEvent();
		
		SetControlPanelState(3);
	}
}
