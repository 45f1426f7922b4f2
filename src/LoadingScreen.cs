/*
 * Shows loading progress as a bar and a percentage, and shows the game version. Awake caches the
 * child elements and stores the gauge's authored size as its full width, then sets the width to
 * zero. Start writes the version text and subscribes to initial-loading events. On each InProgress
 * event, the object pool manager's current and total counters set the gauge width and the
 * percentage text.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// 로딩 진행도와 버전 정보를 표시하는 로딩 화면 클래스
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    RectTransform   _rttrGauge;                 // 로딩 진행도 게이지
    TextMeshProUGUI _txtProgress;               // 로딩 진행도 텍스트
    TextMeshProUGUI _txtVersion;                // 버전 텍스트

    /// <summary>
    /// The full-width size captured in Awake; the gauge width is always this x multiplied by the
    /// loading ratio, and the height never changes.
    /// </summary>
    Vector2         _kDefaultGaugeSize;         // 로딩 진행도 게이지 디폴트 크기


    //---------------------------------------------------------------------------------------------------
    // 유니티 인터페이스
    //---------------------------------------------------------------------------------------------------
    void Awake()
    {
        Transform rTrans;

        // 로딩 진행도 게이지 초기화
        rTrans = transform.Find("Progress/Gauge");
        if (rTrans != null)
        {
            // If the child is not a RectTransform, the cast gives null and the gauge is never
            // resized.
            _rttrGauge = rTrans as RectTransform;
            if (_rttrGauge != null)
            {
                _kDefaultGaugeSize = _rttrGauge.sizeDelta;
                // The bar starts empty but keeps its authored height.
                _rttrGauge.sizeDelta = new Vector2(0f, _kDefaultGaugeSize.y);
            }
        }

        // 로딩 진행도 텍스트 초기화
        rTrans = transform.Find("Progress/Text");
        if (rTrans != null)
        {
            _txtProgress = rTrans.GetComponent<TextMeshProUGUI>();
        }

        // 버전 텍스트 초기화
        rTrans = transform.Find("Version");
        if (rTrans != null)
        {
            _txtVersion = rTrans.GetComponent<TextMeshProUGUI>();
        }
    }

    void Start()
    {
        System.Text.StringBuilder pSB = ResourceManager.Instance.StringBuilder;

        // 버전 텍스트 설정
        if (_txtVersion != null && pSB != null)
        {
            pSB.Length = 0;
            pSB.AppendFormat("AngryRacer Live {0}", Common.Globals.Version);
            _txtVersion.SetText(pSB.ToString());
        }

        // 이벤트 처리 등록
        EventManager.Instance.AddListener<EvntGameInitialLoading>(OnEvent);
    }


    //---------------------------------------------------------------------------------------------------
    // 이벤트 처리
    //---------------------------------------------------------------------------------------------------
    void OnEvent(EvntGameInitialLoading e)
    {
        // Phases other than InProgress are ignored.
        switch (e.Phase)
        {
        case EvntGameInitialLoading.PhaseType.InProgress:
            {
                System.Text.StringBuilder pSB        = ResourceManager.Instance.StringBuilder;
                int currentLoadingProgress           = ObjectPoolManager.Instance.CurrentLoadingProgress;
                int totalLoadingProgress             = ObjectPoolManager.Instance.TotalLoadingProgress;
                // A zero total means the counters are not set yet; returning here also avoids
                // dividing by zero.
                if (totalLoadingProgress == 0) return;   // 초기화 되지 않음

                // 진행도 게이지 갱신
                float fLoadingRatio = Mathf.Clamp01((float)currentLoadingProgress / totalLoadingProgress);
                if (_rttrGauge != null)
                {
                    // For example, a 400-wide gauge with 30 of 120 steps done gives a ratio of
                    // 0.25 and a width of 100.
                    float fWidth = _kDefaultGaugeSize.x * fLoadingRatio;
                    _rttrGauge.sizeDelta = new Vector2(fWidth, _kDefaultGaugeSize.y);
                }

                // 진행도 텍스트 갱신
                if (_txtProgress != null && pSB != null)
                {
                    // Rounds up, so 119 of 120 (99.17) already shows 100%, and any progress above
                    // zero shows at least 1%.
                    float percentage = Mathf.Clamp(Mathf.CeilToInt(fLoadingRatio * 100f), 0, 100);
                    pSB.Length = 0;
                    pSB.AppendFormat("{0}%", percentage);
                    _txtProgress.SetText(pSB.ToString());
                }
            }
            break;
        }
    }
}
