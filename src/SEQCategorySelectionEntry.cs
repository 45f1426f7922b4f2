/*
 * Fills one studio equipment category list item from SEQType on reuse (icon, localized name, new
 * badge) and queues a category selection event when it is tapped. Drag events are passed on to the
 * enclosing ScrollRect so the list still scrolls from a drag that starts on an item. Meanwhile the
 * item sums the vertical drag to tell taps from scrolls. OnUsed relies on the child references
 * that Awake looks up.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;
using UnityEngine.EventSystems;

// A class for handling the activity of the Item on the Category
public class SEQCategorySelectionEntry : SelectionEntry,
	IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
{
	#region Public members
	/// <summary>
	/// Chooses the icon, the localization key and the event payload; it must be set before OnUsed,
	/// which reads it.
	/// </summary>
	[HideInInspector]
	public Common.StudioEquipmentType SEQType;
	#endregion

	#region Private members
	private GameObject _newIcon;
	private Image _imgIcon;
	private TextMeshProUGUI _txtName;
	/// <summary>
	/// Looked up in OnUsed; if no ScrollRect is above the item, it stays null and drags are not
	/// forwarded.
	/// </summary>
	private ScrollRect _srParent;
	/// <summary>
	/// Signed sum of vertical drag deltas since the last pointer down or drag start.
	/// </summary>
	private float _draggingDistance;
	#endregion

	#region Monobehaviour functions
	protected override void Awake()
	{
		base.Awake();

		Transform icon = transform.Find("Icon");
		if (icon != null)
		{
			_imgIcon = icon.GetComponent<Image>();
		}

		Transform name = transform.Find("Name");
		if (name != null)
		{
			_txtName = name.GetComponent<TextMeshProUGUI>();
		}

		Transform newIcon = transform.Find("New Icon");
		if (newIcon != null)
		{
			_newIcon = newIcon.gameObject;
		}
	}
	#endregion

	#region Public functions
	public override void OnUsed(Transform parent)
	{
		base.OnUsed(parent);

		System.Text.StringBuilder strBuilder = ResourceManager.Instance.StringBuilder;
		_srParent = GetComponentInParent<ScrollRect>();

		if (_imgIcon != null)
		{
			_imgIcon.sprite = ResourceManager.Instance.GetSEQCategoryIcon(SEQType);
		}

		if (_txtName != null && strBuilder != null)
		{
			// get key
			strBuilder.Length = 0;
			// The shared builder is cleared first; the key is Common/seq_ followed by the
			// lowercased enum name.
			strBuilder.AppendFormat("Common/seq_{0}", SEQType.ToString().ToLower());

			_txtName.SetText(ScriptLocalization.Get(strBuilder.ToString()));
		}

		if (_newIcon != null)
		{
			_newIcon.SetActive(CoreManager.Instance.IsExistBrandNewSEQ(SEQType));			
		}
	}

	public override void OnSelected()
	{
		
	}
	public override void OnDeselected()
	{		
	}

	// Mouse & Touch events
	public void OnPointerDown(PointerEventData eventData)
	{
		_draggingDistance = 0f;
	}
	public void OnPointerUp(PointerEventData eventData)
	{		
	}
	public void OnPointerClick(PointerEventData eventData)
	{
		// Example: a 50 px drag leaves 50, which is above 30, so the click ends a scroll and no
		// selection is sent.
		if (Mathf.Abs(_draggingDistance) > 30f)
		{
			return;
		}

		SendSelectionEvent();
	}
	public void OnBeginDrag(PointerEventData eventData)
	{
		if (_srParent != null)
		{
			_srParent.OnBeginDrag(eventData);
		}
		_draggingDistance = 0f;
	}
	public void OnDrag(PointerEventData eventData)
	{
		if (_srParent != null)
		{
			_srParent.OnDrag(eventData);
		}
		_draggingDistance += eventData.delta.y;
	}
	public void OnEndDrag(PointerEventData eventData)
	{
		if (_srParent != null)
		{
			_srParent.OnEndDrag(eventData);
		}
	}
	#endregion

	#region Helper functions
	private void SendSelectionEvent()
	{
		EvntInputSelectSEQCategory selectionEvent = EventManager.Instance.GetEvent<EvntInputSelectSEQCategory>();
		if (selectionEvent == null)
		{
			return;
		}

		selectionEvent.Type = SEQType;
		EventManager.Instance.QueueEvent(selectionEvent);
	}
	#endregion

	#region Localization
	public void OnModifyLocalization()
	{
		if (string.IsNullOrEmpty(I2.Loc.Localize.MainTranslation))
		{
			return;
		}

		// get string builder instance from resource manager
		System.Text.StringBuilder strBuilder = ResourceManager.Instance.StringBuilder;
		if (strBuilder == null)
		{
			return;
		}

		// get key
		strBuilder.Length = 0;
		strBuilder.AppendFormat("Common/seq_{0}", SEQType.ToString().ToLower());

		// get localized string by key & set
		Localize.MainTranslation = ScriptLocalization.Get(strBuilder.ToString());
	}
	#endregion
}
