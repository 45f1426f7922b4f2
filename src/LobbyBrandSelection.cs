/*
 * Fills the lobby brand scroll list with one pooled BrandSelectionEntry for each brand in
 * CoreManager's list. LoadBrandEntries restarts the base class's LoadEntriesProcess coroutine, and
 * LoadEntries is the override that builds the entries and sets the first one as initially
 * selected.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GameDataEditor;


/// <summary>
/// 로비 카트 브랜드 선택 스크롤 영역 클래스
/// </summary>
public class LobbyBrandSelection : ScrollSelection
{
    //---------------------------------------------------------------------------------------------------
    // ScrollSelection 멤버 함수
    //---------------------------------------------------------------------------------------------------
    protected override void LoadEntries()
    {
        // Without the base class's entry list there is nowhere to keep the created objects, so
        // nothing is built.
        if (_entries == null) return;

        // 브랜드 목록 획득
        List<GDEBrandData> brands = CoreManager.Instance.Brands;
        if (brands == null) return;

        for (int i = 0; i < brands.Count; ++i)
        {
            // 항목 오브젝트 생성
            GameObject          goEntry     = ObjectPoolManager.Instance.GetGameObject("Brand_Selection_Entry");
            // A pool miss skips that brand; positions still use i, so the list keeps an empty slot
            // where the brand would be.
            if (goEntry == null) continue;

            var                 rtrEntry    = goEntry.GetComponent<RectTransform>();
            BrandSelectionEntry entryItem   = goEntry.GetComponent<BrandSelectionEntry>();

            // 항목 활성화
            if (entryItem != null)
            {
                entryItem.Index         = i;
                // Index and BrandData are set before OnUsed, because OnUsed reads BrandData and
                // does nothing when it is null.
                entryItem.BrandData     = brands[i];
                entryItem.OnUsed(_rttrContents);
            }

            if (rtrEntry != null)
            {
                rtrEntry.anchoredPosition = CalculateEntryPosition(i, 0);
                // The scale is reset so a reused pooled object does not keep a scale from its
                // earlier use.
                rtrEntry.localScale       = Vector3.one;
            }

            _entries.Add(goEntry);
        }

        _initialEntryIndex = 0;
    }


    //---------------------------------------------------------------------------------------------------
    // 외부 인터페이스 함수
    //---------------------------------------------------------------------------------------------------
    /// <summary>
    /// 브랜드 목록 생성
    /// </summary>
    public void LoadBrandEntries()
    {
        // Stops any load still running before starting a new one, so two coroutines of this
        // component do not add entries at the same time.
        StopAllCoroutines();
        StartCoroutine(LoadEntriesProcess());
    }
}
