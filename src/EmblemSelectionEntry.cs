using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 문양 선택 항목 클래스
/// </summary>
public class EmblemSelectionEntry : SelectionEntry
{
    public Sprite           EmblemOn        = null;     // 선택 상태에서 표시될 문양 이미지
    public Sprite           EmblemOff       = null;     // 비선택 상태에서 표시될 문양 이미지

    Image                   _emblem         = null;     // 문양 이미지

    /// <summary>
    /// The deselected emblem is set back to this fixed size, because the selected sprite used its
    /// own native size.
    /// </summary>
    readonly Vector2        _defaultEmblemSize = new Vector2(192f, 95f);


    //---------------------------------------------------------------------------------------------------
    // 컴포넌트 함수
    //---------------------------------------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();
        
        // 문양 이미지 초기화
        Transform rTrans = transform.Find("Icon");
        if (rTrans != null)
        {
            _emblem = rTrans.GetComponent<Image>();
        }
    }

    /// <summary>
    /// 항목이 선택될 때 호출되는 함수
    /// </summary>
    public override void OnSelected()
    {
        // Awake must have found the Icon image; this method and OnDeselected use it without a null
        // check.
        _emblem.sprite = EmblemOn;
        // The selected sprite is shown at its native size, which can differ from the fixed
        // deselected size.
        _emblem.SetNativeSize();

        // Moving the entry to the last sibling draws it above the others, so a larger selected
        // emblem is not covered.
        transform.SetAsLastSibling();
    }

    /// <summary>
    /// 항목의 선택이 해제될 때 호출되는 함수
    /// </summary>
    public override void OnDeselected()
    {
        _emblem.sprite = EmblemOff;
        _emblem.rectTransform.sizeDelta = _defaultEmblemSize;
    }
}
