/*
 * Shows one brand in a scrolling lobby list: its icon, name, acquired-vehicle count, a new-vehicle
 * marker and a rental marker. Awake caches the child components by name. OnUsed fills them from
 * BrandData and subscribes to vehicle-acquired events, and OnReturnToObjectPool unsubscribes, so
 * each pooled use holds one subscription. Drag events are passed on to the parent ScrollRect while
 * the horizontal movement is summed, and a click that follows a large enough drag is dropped
 * instead of queuing a brand-selection event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using GameDataEditor;
using System;


/// <summary>
/// 브랜드 선택 항목 클래스
/// </summary>
public class BrandSelectionEntry : SelectionEntry, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Must be assigned before OnUsed runs; when it is null, OnUsed leaves the visuals as they are
    /// and registers no listener.
    /// </summary>
    public GDEBrandData     BrandData       = null;     // 브랜드 데이터

    GameObject              _newIcon        = null;
    GameObject              _rentedKey      = null;
    Image                   _imgIcon        = null;     // 브랜드 아이콘
    TextMeshProUGUI         _txtName        = null;     // 브랜드 이름
    TextMeshProUGUI         _txtCount       = null;     // 차량 획득 정보
    /// <summary>
    /// Looked up on every use rather than cached in Awake, so a pooled entry reused under a
    /// different list passes drags to its current ScrollRect.
    /// </summary>
    ScrollRect              _srParent       = null;     // 부모 스크롤 영역

    /// <summary>
    /// Signed sum of horizontal deltas, so moves in opposite directions cancel: +40 then -20 leaves
    /// 20, which still counts as a click.
    /// </summary>
    float                   _draggingDistance = 0f;     // 누적 드래그 거리


    //---------------------------------------------------------------------------------------------------
    // 컴포넌트 함수
    //---------------------------------------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();

        // 아이콘 초기화
        Transform rTrans = transform.Find("Icon");
        // Each child is optional; a missing one leaves its field null, and every later use checks
        // for null first.
        if (rTrans != null)
        {
            _imgIcon = rTrans.GetComponent<Image>();
        }

        // 브랜드 이름
        rTrans = transform.Find("Name");
        if (rTrans != null)
        {
            _txtName = rTrans.GetComponent<TextMeshProUGUI>();
        }

        // 차량 획득 정보
        rTrans = transform.Find("Count");
        if (rTrans != null)
        {
            _txtCount = rTrans.GetComponent<TextMeshProUGUI>();
        }

        // 신규 브랜드 표시
        rTrans = transform.Find("New Icon");
        if (rTrans != null)
        {
            _newIcon = rTrans.gameObject;
        }

        // 대여 차량 획득 정보
        rTrans = transform.Find("Rented Key");
        if (rTrans != null)
        {
            _rentedKey = rTrans.gameObject;
        }
    }

    /// <summary>
    /// 오브젝트가 사용될 때 호출되는 함수
    /// </summary>
    /// <param name="parent">이 오브젝트가 위치하게 될 부모 Transform</param>
    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);
        if (BrandData == null) return;

        _srParent = GetComponentInParent<ScrollRect>();

        // 브랜드 아이콘 초기화
        if (_imgIcon != null)
        {
            _imgIcon.sprite = ResourceManager.Instance.GetBrandIcon(BrandData.icon_index);
        }

        // 브랜드 이름
        if (_txtName != null)
        {
            _txtName.SetText(BrandData.name);
        }

        if (_newIcon != null)
        {
            _newIcon.SetActive(CoreManager.Instance.IsExistBrandNewVehicle(BrandData.Key));
        }

        if (_rentedKey != null)
        {
            _rentedKey.SetActive(CoreManager.Instance.IsExistRentalVehicleInBrand(BrandData.Key));
        }

        // Fills the count text right away; after this it is refreshed only when a matching
        // vehicle-acquired event arrives.
        UpdateCountText();

        // 이벤트 처리 등록
        EventManager.Instance.AddListener<EvntLobbyAcquiredVehicle>(OnEvent);
    }

    /// <summary>
    /// 오브젝트가 제거될 때 호출되는 함수
    /// </summary>
    public override void OnReturnToObjectPool()
    {
        base.OnReturnToObjectPool();

        // 이벤트 처리 해제
        EventManager.Instance.RemoveListener<EvntLobbyAcquiredVehicle>(OnEvent);
    }

    /// <summary>
    /// 항목이 선택될 때 호출되는 함수
    /// </summary>
    public override void OnSelected()
    {
    }

    /// <summary>
    /// 항목의 선택이 해제될 때 호출되는 함수
    /// </summary>
    public override void OnDeselected()
    {
    }


    //---------------------------------------------------------------------------------------------------
    // IPointerClickHandler
    //---------------------------------------------------------------------------------------------------
    public void OnPointerDown(PointerEventData eventData)
    {
        // Cleared on every press so that movement left over from an earlier gesture cannot block
        // this click.
        _draggingDistance = 0f;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Uses the absolute net horizontal drag: a 45-unit swipe to the right counts as scrolling
        // and selects nothing, while a 20-unit wobble still selects the brand.
        if (Mathf.Abs(_draggingDistance) > 30f) return;

        // The event object comes from the EventManager and may be null; its fields are filled in
        // and then queued, not sent at once.
        EvntLobbySelectBrand evnt = EventManager.Instance.GetEvent<EvntLobbySelectBrand>();
        if (evnt != null)
        {
            evnt.MenuMove               = false;
            evnt.DefaultSelection       = true;
            evnt.SelectedVehicleKey     = string.Empty;
            evnt.IconIndex              = BrandData.icon_index;
            evnt.BrandKey               = BrandData.Key;

            EventManager.Instance.QueueEvent(evnt);
        }
    }


    //---------------------------------------------------------------------------------------------------
    // IDragHandler
    //---------------------------------------------------------------------------------------------------
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (_srParent != null)
        {
            // The entry handles drag events itself, so the parent ScrollRect does not get them;
            // passing them on keeps the list scrolling when a drag starts on an entry.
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

        // Only x movement is counted, so vertical motion never stops a click.
        _draggingDistance += eventData.delta.x;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (_srParent != null)
        {
            _srParent.OnEndDrag(eventData);
        }
    }


    //---------------------------------------------------------------------------------------------------
    // 내부 함수
    //---------------------------------------------------------------------------------------------------
    void UpdateCountText()
    {
        // 차량 획득 정보
        if (_txtCount == null) return;
        // A shared builder from ResourceManager; Length is set to zero before each use to clear
        // what the last caller wrote.
        System.Text.StringBuilder pSB = ResourceManager.Instance.StringBuilder;
        if (pSB == null) return;

        int count = 0;
        int total = 0;
        // If the progress cannot be read, the text keeps its previous value; for example, count 3
        // and total 10 show as "3/10".
        if (false == CoreManager.Instance.GetBrandProgress(BrandData.Key, out count, out total)) return;

        pSB.Length = 0;
        pSB.AppendFormat("{0}/{1}", count, total);
        _txtCount.SetText(pSB.ToString());
    }

    void OnEvent(EvntLobbyAcquiredVehicle e)
    {
        if (BrandData == null) return;
        // Only the entry whose brand matches the acquired vehicle's brand refreshes its count.
        if (e.BrandKey.Equals(BrandData.Key))
        {
            UpdateCountText();
        }
    }
}
