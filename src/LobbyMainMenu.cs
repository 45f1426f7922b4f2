/*
 * Drives the lobby's main menu overlay: it finds its child panels and badges by hierarchy path in
 * Awake, then reacts to lobby events that it subscribes to in Start. A menu change goes through
 * AssignMode, which refreshes the Garage badges and tutorials and chooses which panels slide in or
 * out. The three sliding panels (money at the top, menu on the side, back at the bottom) share one
 * accelerating-slide pattern that always starts from the panel's current anchored position.
 * Delivery, vehicle shop and platform-info events stop every running slide and start new ones, so
 * a panel can reverse mid-slide without jumping.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 로비 메인 메뉴 [게임 로비 화면 안에서의 메뉴]
/// </summary>
public class LobbyMainMenu : MonoBehaviour
{
    /// <summary>
    /// 클래스 선언 [배달 메뉴 버튼 이미지]
    /// </summary>
    public Sprite DeliveryOpenSprite;
    /// <summary>
    /// Shown on the delivery button while the moving mart is closed; UpdateDeliveryProgress picks
    /// between this and the open sprite from CoreManager.Instance.IsOpenMovingMart.
    /// </summary>
    public Sprite DeliveryClosedSprite;

    /// <summary>
    /// 클래스 변수 선언
    /// </summary>
    private GameObject _panel = null;

    /// <summary>
    /// Shown by AssignMode on every change that comes from a menu other than None, and hidden only
    /// when the EventController reports the "End_Active" animation event.
    /// </summary>
    private GameObject _blockScreen = null;

    private GameObject _moneyPanel = null;

    private GameObject _menuPanel = null;
    private GameObject _backPanel = null;

    /// <summary>
    /// Active only while the current menu is Delivery, VehicleShop or Studio; AssignMode switches
    /// it off when leaving one of those and on when entering one.
    /// </summary>
    private GameObject _rarityTable = null;

    private GameObject _deliveryNewBubble = null;
    private GameObject _studioNewBubble = null;
    private GameObject _vehicleShopFreeBubble = null;

    /// <summary>
    /// Both daily mission objects mirror the mission's Complete flag and are left as they are when
    /// there is no mission.
    /// </summary>
    private GameObject _dailyMissionNotification = null;
    private GameObject _dailyMissionBackLight = null;

    private RectTransform _rttrMoneyPanel = null;

    private RectTransform _rttrMenuPanel = null;
    private RectTransform _rttrBackPanel = null;

    private Animator _animatorMovingMart = null;

    private Image _imgDeliveryMenu = null;

    private TextMeshProUGUI _txtStudioNewCount = null;

    private TextMeshProUGUI _txtDeliveryProgress;

    private EventController _ec = null;

    /// <summary>
    /// Written only by AssignMode; until the first menu change it holds the enum's default value,
    /// which IsSubMenu then reads.
    /// </summary>
    private Common.LobbyMenuType _currentLobbyMenuType;

    /// <summary>
    /// Set when delivery progress reaches its maximum and consumed once, after the menu panel
    /// finishes sliding in, so the moving mart animation plays only when the player can see it.
    /// </summary>
    private bool _needMovingMartFlashing = false;

    /// <summary>
    /// Set at the start of a money panel slide rather than at its end, so it reports the panel's
    /// target state while it is still moving.
    /// </summary>
    private bool _activatedMoneyPanel = false;

    /// <summary>
    /// 프로퍼티 선언
    /// </summary>
    public bool ActivatedMoneyPanel
    {
        // Read-only for other classes; only SlideMoneyPanelProcess changes the value.
        get { return _activatedMoneyPanel; }
    }

    /// <summary>
    /// 초기화 [1]
    /// </summary>
    void Awake()
    {
        //패널 찾기·할당
        Transform trPanel = this.transform.Find("Panel");
        // Transform.Find also returns inactive children, so these lookups work even if the objects
        // start hidden; each missing child just leaves its field null, and every later use checks
        // for null.
        if (trPanel != null)
        {
            _panel = trPanel.gameObject;
        }

        //블록 스크린 찾기·할당
        Transform trBlock = this.transform.Find("Block");
        if (trBlock != null)
        {
            _blockScreen = trBlock.gameObject;
        }

        //희소성 테이블 찾기·할당
        Transform trRarityTable = this.transform.Find("Rarity Table");
        if (trRarityTable != null)
        {
            _rarityTable = trRarityTable.gameObject;
        }

        // May be null if no EventController sits on this object; Start then skips the
        // animation-event listener and the block screen is never hidden by it.
        _ec = this.GetComponent<EventController>();

        _needMovingMartFlashing = false;
        _activatedMoneyPanel = false;

        //메뉴 분류별 스크립트 초기화
        InitializeMoneyPanel();
        // Each Initialize method returns early when its panel is missing, leaving that panel's
        // badge fields null.
        InitializeMenuPanel();
        InitializeBackPanel();
    }

    /// <summary>
    /// 초기화 [2]
    /// </summary>
    void Start()
    {
        //이벤트 리스너 추가
        if (_ec != null)
        {
            // Listeners are added in Start, not Awake, so events raised before this object's first
            // frame are not received.
            _ec.AddListener<EvntInternalAnimationEvent>(OnEvent);
        }
        EventManager.Instance.AddListener<EvntLobbyDailyMissionCreated>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbyDeliveryPhase>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbyDeliveryProgress>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbyMenuChange>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbyPlatformInfoOpen>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbyVehicleShopActivate>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbyVehicleShopFinalize>(OnEvent);
    }

    /// <summary>
    /// 패널 보여주기
    /// </summary>
    public void ShowPanel()
    {
        if (_panel != null)
        {
            _panel.SetActive(true);
        }
    }
    
    /// <summary>
    /// 자식메뉴 인가 체크 (헤더정보에서 사용)
    /// </summary>
    public bool IsSubMenu()
    {
        // Delivery, VehicleShop and Studio count as sub menus; Garage, None and any other value
        // give false.
        if (_currentLobbyMenuType.Equals(Common.LobbyMenuType.Delivery))
        {
            return true;
        }
        if (_currentLobbyMenuType.Equals(Common.LobbyMenuType.VehicleShop))
        {
            return true;
        }
        if (_currentLobbyMenuType.Equals(Common.LobbyMenuType.Studio))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 메뉴 모드에 따른 연산
    /// </summary>
    /// <param name="current">현재</param>
    /// <param name="prev">이전</param>
    private void AssignMode(Common.LobbyMenuType current, Common.LobbyMenuType prev)
    {
        //슬라이딩 코루틴 중지
        StopCoroutine("SlideMenuPanelProcess");
        // String-based StopCoroutine only stops coroutines started by name, which is why the menu
        // and back panel slides below are started with their method names as strings.
        StopCoroutine("SlideBackPanelProcess");

        //완료 전 플래그 OFF
        switch (prev)
        {
            // Leaving any of the three sub menus hides the rarity table; if the new menu is also a
            // sub menu, the switch below turns it back on.
            case Common.LobbyMenuType.Delivery:
            case Common.LobbyMenuType.VehicleShop:
            case Common.LobbyMenuType.Studio:
                //희소성 확률 테이블 비활성화
                if (_rarityTable != null)
                {
                    _rarityTable.SetActive(false);
                }
                break;
        }

        //블록 스크린 출력
        if (prev != Common.LobbyMenuType.None && _blockScreen != null)
        {
            // The very first change, from None, skips the block screen because nothing is sliding
            // away yet.
            _blockScreen.SetActive(true);
        }

        // Stored before the switch so IsSubMenu already reflects the new menu while the panels are
        // still moving.
        _currentLobbyMenuType = current;

        switch (current)
        {
            // Garage refreshes every badge each time it becomes current, so counts that changed
            // inside a sub menu are up to date when the player returns.
            case Common.LobbyMenuType.Garage:
                //머니패널 등장은 한 번만 호출
                if (prev == Common.LobbyMenuType.None)
                {
                    //머니패널 등장
                    StartCoroutine(SlideMoneyPanelProcess(true));
                }

                //NEW 섹 카운트 갱신
                UpdateNewSeqCount();

                //자동차 상점 무료기회 갱신
                UpdateVehicleShopFreeBubble();

                //배달 진행상황 갱신
                UpdateDeliveryProgress();

                //일일 미션 갱신
                UpdateDailyMission();

                //튜토리얼 체크
                CheckTutorial();

                //메뉴 패널 등장
                StartCoroutine("SlideMenuPanelProcess", true);
                //하단 패널 퇴장
                StartCoroutine("SlideBackPanelProcess", false);
                break;
            // The money panel is not moved here, so it keeps whatever state the Garage or a
            // delivery or shop event last gave it.
            case Common.LobbyMenuType.Delivery:
            case Common.LobbyMenuType.VehicleShop:
            case Common.LobbyMenuType.Studio:
                //희소성 확률 테이블 활성화
                if (_rarityTable != null)
                {
                    _rarityTable.SetActive(true);
                }

                //메뉴 패널 퇴장
                StartCoroutine("SlideMenuPanelProcess", false);
                //하단 패널 등장
                StartCoroutine("SlideBackPanelProcess", true);
                break;
        }
    }

    /// <summary>
    /// 패널 숨기기
    /// </summary>
    public void HideChildPanels()
    {
        if (_panel != null)
        {
            _panel.SetActive(false);
        }
    }

    /// <summary>
    /// NEW 섹 카운트 갱신
    /// </summary>
    private void UpdateNewSeqCount()
    {
        // A count of 0 or less hides the Studio bubble; for example, 3 shows the bubble with the
        // text "3". The old text is not cleared when the bubble is hidden.
        int count = CoreManager.Instance.CalculateTotalBrandNewSEQCount();

        //NEW 섹 갯수가 0이면 NEW 말풍선을 비활성화
        if (count <= 0)
        {
            if (_studioNewBubble != null)
            {
                _studioNewBubble.SetActive(false);
            }
        }
        //NEW 섹 갯수가 0보다 크면 NEW 말풍선내부 갯수 표시
        else
        {
            //NEW 말풍선 활성화
            if (_studioNewBubble != null)
            {
                _studioNewBubble.SetActive(true);
            }

            //NEW 말풍선내부 갯수 표시
            if (_txtStudioNewCount != null)
            {
                _txtStudioNewCount.SetText(count.ToString());
            }
        }

        return;
    }

    /// <summary>
    /// 자동차 상점 무료기회 갱신
    /// </summary>
    private void UpdateVehicleShopFreeBubble()
    {
        //무료기회 아직 사용안한 상태
        bool done = CoreManager.Instance.IsDoneUserBehaviour(Common.UserBehaviourCheckType.VehicleShop_FreeDraw);

        if (_vehicleShopFreeBubble != null)
        {
            // The free-draw bubble stays visible until the VehicleShop_FreeDraw behaviour is
            // recorded as done.
            _vehicleShopFreeBubble.SetActive(!done);
        }
    }

    /// <summary>
    /// Fires the "Activation" trigger on the Delivery button's animator at most once per pending
    /// flag.
    /// </summary>
    private void ProcessDeliveryFlashing()
    {
        if (_needMovingMartFlashing)
        {
            if (_animatorMovingMart != null)
            {
                _animatorMovingMart.SetTrigger("Activation");
            }
            // The flag is cleared even when there is no animator, so one completed delivery cannot
            // fire the trigger on a later entry.
            _needMovingMartFlashing = false;
        }
    }

    /// <summary>
    /// 배달 진행상황 갱신
    /// </summary>
    private void UpdateDeliveryProgress()
    {
        int progress = CoreManager.Instance.DeliveryProgress;
        int maxProgress = Common.Globals.MaxDeliveryProgress;

        // The StringBuilder is shared through ResourceManager, so it is emptied by setting Length
        // to 0 before use instead of creating a new one.
        System.Text.StringBuilder stringBuilder = ResourceManager.Instance.StringBuilder;

        if (_txtDeliveryProgress != null && stringBuilder != null)
        {
            stringBuilder.Length = 0;

            // With progress 3 and a maximum of 10 the text is "<color=#fbb324>3</color>/10", a
            // TextMeshPro rich-text tag that colours only the current count.
            stringBuilder.AppendFormat("<color=#fbb324>{0}</color>/{1}", progress, maxProgress);

            _txtDeliveryProgress.SetText(stringBuilder.ToString());
        }

        bool activated = CoreManager.Instance.IsOpenMovingMart;

        if (_imgDeliveryMenu != null)
        {
            // The same IsOpenMovingMart value picks the button sprite and shows the delivery NEW
            // bubble, so the two always agree.
            _imgDeliveryMenu.sprite = activated ? DeliveryOpenSprite : DeliveryClosedSprite;
        }

        if (_deliveryNewBubble != null)
        {
            _deliveryNewBubble.SetActive(activated);
        }

        return;
    }

    /// <summary>
    /// 일일 미션 갱신
    /// </summary>
    private void UpdateDailyMission()
    {
        Common.DailyMissionInfo info = CoreManager.Instance.GetDailyMissionInfo();

        //일일 미션 없음
        if (info.Category <= 0)
        {
            // A Category of 0 or less means no mission exists; the notification and back light
            // then keep their previous state instead of being switched off.
            return;
        }

        if (_dailyMissionNotification != null)
        {
            _dailyMissionNotification.SetActive(info.Complete);
        }

        if (_dailyMissionBackLight != null)
        {
            _dailyMissionBackLight.SetActive(info.Complete);
        }

        return;
    }

    /// <summary>
    /// 초기화 - 머니패널
    /// </summary>
    private void InitializeMoneyPanel()
    {
        //머니 패널 찾기·할당
        Transform trMoney = this.transform.Find("Panel/Money Panel");
        if (trMoney == null)
        {
            return;
        }

        _moneyPanel = trMoney.gameObject;
        // The cast gives null if the object has no RectTransform, and SlideMoneyPanelProcess then
        // exits without moving anything.
        _rttrMoneyPanel = trMoney as RectTransform;

        //일일 미션
        {
            //껍데기
            Transform trNotification = trMoney.Find("Daily Mission/Notification");
            if (trNotification != null)
            {
                _dailyMissionNotification = trNotification.gameObject;
            }

            Transform trBackLight = trMoney.Find("Daily Mission/Back Light");
            if (trBackLight != null)
            {
                _dailyMissionBackLight = trBackLight.gameObject;
            }
        }
    }

    /// <summary>
    /// 진행 - 머니패널
    /// </summary>
    /// <param name="enter">들어오면 true, 나가면 false</param>
    private IEnumerator SlideMoneyPanelProcess(bool enter)
    {
        //머니 패널 체크
        if (_moneyPanel == null)
        {
            yield break;
        }

        if (_rttrMoneyPanel == null)
        {
            yield break;
        }

        // Recorded before any movement, so ActivatedMoneyPanel is true as soon as an entrance
        // begins.
        _activatedMoneyPanel = enter;

        //위치 (출발/도착) 초기화
        Vector2 pos1 = new Vector2(+0f, +080f);
        // The panel slides vertically between y = 80 when hidden and y = -15 when shown; x stays
        // at 0.
        Vector2 pos2 = new Vector2(+0f, -015f);

        Vector2 start = _rttrMoneyPanel.anchoredPosition;
        Vector2 dest = (enter == true) ? pos2 : pos1;

        //슬라이딩 속도보정치 초기화
        float acceleration = 0f;

        //UI변수
        Vector2 position = start;

        // The panel is activated before moving so it is also visible while sliding out.
        _moneyPanel.SetActive(true);
        _rttrMoneyPanel.anchoredPosition = position;

        // Speed starts at 300 and rises by 600 per second; at 60 frames per second the first step
        // is (300 + 10) / 60, about 5.2 units, and the 95-unit trip takes roughly half a second.
        while (Mathf.Abs(dest.y - position.y) > 0.1f)
        {
            acceleration += 600f * Time.deltaTime;

            float amount = (300f + acceleration) * Time.deltaTime;

            if (dest.y > start.y)
            {
                // Clamping between start and dest stops the panel from overshooting when a long
                // frame gives a large step.
                position.y = Mathf.Clamp(position.y + amount, start.y, dest.y);
            }
            else
            {
                position.y = Mathf.Clamp(position.y - amount, dest.y, start.y);
            }

            _rttrMoneyPanel.anchoredPosition = position;
            yield return null;
        }

        // Snapping to dest removes the final gap of up to 0.1; the panel's active state is then
        // set to enter, so it ends hidden after sliding out.
        _rttrMoneyPanel.anchoredPosition = dest;

        //퇴장한 후, 패널 숨김
        _moneyPanel.SetActive(enter);
    }
    
    /// <summary>
    /// 초기화 - 메뉴패널
    /// </summary>
    private void InitializeMenuPanel()
    {
        //메뉴 패널 찾기·할당
        Transform trMenuPanel = this.transform.Find("Panel/Menu Panel");
        // Missing "Panel/Menu Panel" leaves every Studio, Vehicle Shop and Delivery badge field
        // null, and their update methods skip them.
        if (trMenuPanel == null)
        {
            return;
        }

        _menuPanel = trMenuPanel.gameObject;
        _rttrMenuPanel = trMenuPanel as RectTransform;

        //NEW 섹 말풍선 (Studio)
        {
            //껍데기
            Transform trNew = trMenuPanel.Find("Broadcasting/New");
            if (trNew != null)
            {
                _studioNewBubble = trNew.gameObject;
            }

            //NEW 섹 갯수
            Transform trCount = trMenuPanel.Find("Broadcasting/New/Count");
            if (trCount != null)
            {
                _txtStudioNewCount = trCount.GetComponent<TextMeshProUGUI>();
            }
        }

        //무료기회 말풍선 (Vehicle Shop)
        {
            Transform trFree = trMenuPanel.Find("Vehicle Shop/Free");
            if (trFree != null)
            {
                _vehicleShopFreeBubble = trFree.gameObject;
            }
        }

        //무빙 마트 (Delivery)
        {
            //[무빙 마트 Animator컴포넌트]
            Transform trMovingMart = trMenuPanel.Find("Delivery");
            if (trMovingMart != null)
            {
                // The animator sits on the Delivery object itself, while the sprite, progress text
                // and NEW bubble are its children.
                _animatorMovingMart = trMovingMart.GetComponent<Animator>();
            }

            //[무빙 마트 이미지컴포넌트]
            Transform trButton = trMenuPanel.Find("Delivery/Button");
            if (trButton != null)
            {
                _imgDeliveryMenu = trButton.GetComponent<Image>();
            }

            //[무빙 마트 진행도]
            Transform trProgress = trMenuPanel.Find("Delivery/Progress");
            if (trProgress != null)
            {
                _txtDeliveryProgress = trProgress.GetComponent<TextMeshProUGUI>();
            }

            //껍데기
            Transform trNew = trMenuPanel.Find("Delivery/New");
            if (trNew != null)
            {
                _deliveryNewBubble = trNew.gameObject;
            }
        }
    }

    /// <summary>
    /// 진행 - 메뉴패널
    /// </summary>
    /// <param name="enter">들어오면 true, 나가면 false</param>
    private IEnumerator SlideMenuPanelProcess(bool enter)
    {
        //메뉴 패널 체크
        if (_menuPanel == null)
        {
            yield break;
        }

        if (_rttrMenuPanel == null)
        {
            yield break;
        }

        //위치 (출발/도착) 초기화
        Vector2 pos1 = new Vector2(+220f, +65f);
        // The menu panel slides horizontally between x = 220 when hidden and x = -20 when shown,
        // at twice the money panel's base speed and acceleration.
        Vector2 pos2 = new Vector2(-020f, +65f);

        Vector2 start = _rttrMenuPanel.anchoredPosition;
        Vector2 dest = (enter == true) ? pos2 : pos1;

        //슬라이딩 속도보정치 초기화
        float acceleration = 0f;

        //UI변수
        Vector2 position = start;

        _menuPanel.SetActive(true);
        _rttrMenuPanel.anchoredPosition = position;

        // Speed starts at 600 and grows by 1200 per second; the 240-unit trip takes about a third
        // of a second at 60 frames per second.
        while (Mathf.Abs(dest.x - position.x) > 0.1f)
        {
            acceleration += 1200f * Time.deltaTime;

            float amount = (600f + acceleration) * Time.deltaTime;

            if (dest.x > start.x)
            {
                position.x = Mathf.Clamp(position.x + amount, start.x, dest.x);
            }
            else
            {
                position.x = Mathf.Clamp(position.x - amount, dest.x, start.x);
            }

            _rttrMenuPanel.anchoredPosition = position;
            yield return null;
        }

        _rttrMenuPanel.anchoredPosition = dest;

        //퇴장한 후, 패널 숨김
        _menuPanel.SetActive(enter);

        // The moving mart animation waits for the entrance to finish; if this slide is stopped
        // early the flag stays set for the next entrance.
        if (enter == true)
        {
            ProcessDeliveryFlashing();
        }
    }

    /// <summary>
    /// 초기화 - 하단패널
    /// </summary>
    private void InitializeBackPanel()
    {
        Transform trBackPanel = this.transform.Find("Panel/Back Panel");
        if (trBackPanel == null)
        {
            return;
        }

        _backPanel = trBackPanel.gameObject;
        // As with the other panels, a non-RectTransform object leaves the cast null and disables
        // sliding.
        _rttrBackPanel = trBackPanel as RectTransform;
    }

    /// <summary>
    /// 진행 - 하단패널
    /// </summary>
    /// <param name="enter">들어오면 true, 나가면 false</param>
    private IEnumerator SlideBackPanelProcess(bool enter)
    {
        //하단 패널 체크
        if (_backPanel == null)
        {
            yield break;
        }

        if (_rttrBackPanel == null)
        {
            yield break;
        }

        //위치 (출발/도착) 초기화
        Vector2 pos1 = new Vector2(+150f, -70f);
        // The back panel slides between x = 150 when hidden and x = -20 when shown, using the same
        // speed curve as the menu panel.
        Vector2 pos2 = new Vector2(-020f, -70f);

        Vector2 start = _rttrBackPanel.anchoredPosition;
        Vector2 dest = (enter == true) ? pos2 : pos1;

        //슬라이딩 속도보정치 초기화
        float acceleration = 0f;

        //UI변수
        Vector2 position = start;

        _backPanel.SetActive(true);
        _rttrBackPanel.anchoredPosition = position;

        // Starting from the current anchoredPosition lets a reversed slide continue smoothly from
        // wherever the previous one was stopped.
        while (Mathf.Abs(dest.x - position.x) > 0.1f)
        {
            acceleration += 1200f * Time.deltaTime;

            float amount = (600f + acceleration) * Time.deltaTime;

            if (dest.x > start.x)
            {
                position.x = Mathf.Clamp(position.x + amount, start.x, dest.x);
            }
            else
            {
                position.x = Mathf.Clamp(position.x - amount, dest.x, start.x);
            }

            _rttrBackPanel.anchoredPosition = position;
            yield return null;
        }

        _rttrBackPanel.anchoredPosition = dest;

        //퇴장한 후, 패널 숨김
        _backPanel.SetActive(enter);
    }

    /// <summary>
    /// 튜토리얼 체크
    /// </summary>
    private void CheckTutorial()
    {
        //무빙 마트 활성화 여부
        if (CoreManager.Instance.IsOpenMovingMart == true)
        {
            // The moving mart tutorial needs the mart open, the in-game UI tutorial done, and
            // itself not yet seen.
            Common.UserBehaviourCheckType preType = Common.UserBehaviourCheckType.Tutorial_Ingame_UI;
            Common.UserBehaviourCheckType postType = Common.UserBehaviourCheckType.Tutorial_Lobby_MovingMart;

            //[무빙 마트 튜토리얼] 보여주기 전제조건 = 인게임 UI, 먼저 봤어야 함 | 자기가 봤던 것은 못 봐야 함
            if (CoreManager.Instance.IsDoneUserBehaviour(preType) == true && CoreManager.Instance.IsDoneUserBehaviour(postType) == false)
            {
                // Returning here shows at most one tutorial per call, so the daily mission
                // tutorial can appear at the earliest on a later Garage entry.
                UIManager.Instance.ShowTutorial(postType, false, 0f);
                return;
            }
        }

        //일일 미션 활성화 여부는 체크 불필요
        {
            // The daily mission tutorial is chained after the moving mart one and does not depend
            // on whether a mission exists.
            Common.UserBehaviourCheckType preType = Common.UserBehaviourCheckType.Tutorial_Lobby_MovingMart;
            Common.UserBehaviourCheckType postType = Common.UserBehaviourCheckType.Tutorial_Lobby_DailyMission;

            //[일일 미션 튜토리얼] 보여주기 전제조건 = 무빙 마트 튜토리얼, 먼저 봤어야 함 | 자기가 봤던 것은 못 봐야 함
            if (CoreManager.Instance.IsDoneUserBehaviour(preType) == true && CoreManager.Instance.IsDoneUserBehaviour(postType) == false)
            {
                UIManager.Instance.ShowTutorial(postType, false, 0f);
                return;
            }
        }
    }

    private void OnEvent(EvntInternalAnimationEvent e)
    {
        // Null or empty event names are ignored; only "End_Active" matters here.
        if (string.IsNullOrEmpty(e.EventName))
        {
            return;
        }

        if (e.EventName.Equals("End_Active"))
        {
            if (_blockScreen != null)
            {
                _blockScreen.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A newly created mission refreshes the Garage badges right away, even if the Garage is not
    /// the current menu.
    /// </summary>
    private void OnEvent(EvntLobbyDailyMissionCreated e)
    {
        UpdateDailyMission();

        return;
    }

    /// <summary>
    /// The check reads UIManager's current menu, not the local _currentLobbyMenuType field.
    /// </summary>
    private void OnEvent(EvntLobbyDeliveryPhase e)
    {
        // Delivery phases move the panels only while the moving mart menu is current.
        if (UIManager.Instance.CurrentLobbyMenuType != Common.LobbyMenuType.Delivery)
        {
            return;
        }

        switch (e.Phase)
        {
            case EvntLobbyDeliveryPhase.PhaseType.Unveil:
                // StopAllCoroutines also stops a menu panel slide that is still running, leaving
                // that panel wherever it was stopped.
                StopAllCoroutines();
                StartCoroutine("SlideMoneyPanelProcess", false);
                StartCoroutine("SlideBackPanelProcess", false);
                break;
            case EvntLobbyDeliveryPhase.PhaseType.RollReady:
                StopAllCoroutines();
                StartCoroutine("SlideMoneyPanelProcess", false);
                StartCoroutine("SlideBackPanelProcess", false);
                break;
            // UnveilEnd and Finalize bring the money and back panels back in; phases not listed
            // here are ignored.
            case EvntLobbyDeliveryPhase.PhaseType.UnveilEnd:
            case EvntLobbyDeliveryPhase.PhaseType.Finalize:
                StopAllCoroutines();
                StartCoroutine("SlideMoneyPanelProcess", true);
                StartCoroutine("SlideBackPanelProcess", true);
                break;
        }

        return;
    }

    private void OnEvent(EvntLobbyDeliveryProgress e)
    {
        // Reaching or passing the maximum sets the flag, which is only consumed the next time the
        // menu panel finishes sliding in.
        if (e.Progress >= e.MaxProgress)
        {
            _needMovingMartFlashing = true;
        }

        UpdateDeliveryProgress();

        return;
    }

    /// <summary>
    /// Every menu change, including the first one from None, goes through AssignMode.
    /// </summary>
    private void OnEvent(EvntLobbyMenuChange e)
    {
        //PrevMenuType, CurrentMenuType
        AssignMode(e.CurrentMenuType, e.PrevMenuType);

        return;
    }

    private void OnEvent(EvntLobbyPlatformInfoOpen e)
    {
        // Outside the Lobby phase the event is ignored and no panels move.
        if (CoreManager.Instance.Phase != Common.GamePhaseType.Lobby)
        {
            return;
        }

        StopAllCoroutines();

        // Opening the platform info slides panels out and closing it slides them back in, so enter
        // is the inverse of Open.
        StartCoroutine("SlideMoneyPanelProcess", !e.Open);

        // Garage shows the side menu panel while other menus show the back panel, so only the
        // panel that belongs to the current menu is moved.
        if (UIManager.Instance.CurrentLobbyMenuType == Common.LobbyMenuType.Garage)
        {
            StartCoroutine("SlideMenuPanelProcess", !e.Open);
        }
        else
        {
            StartCoroutine("SlideBackPanelProcess", !e.Open);
        }

        return;
    }

    private void OnEvent(EvntLobbyVehicleShopActivate e)
    {
        // Only the VehicleShop menu reacts; activation clears the screen by sliding the money and
        // back panels out.
        if (UIManager.Instance.CurrentLobbyMenuType != Common.LobbyMenuType.VehicleShop)
        {
            return;
        }

        StopAllCoroutines();
        StartCoroutine("SlideMoneyPanelProcess", false);
        StartCoroutine("SlideBackPanelProcess", false);
    }

    private void OnEvent(EvntLobbyVehicleShopFinalize e)
    {
        if (UIManager.Instance.CurrentLobbyMenuType != Common.LobbyMenuType.VehicleShop)
        {
            return;
        }

        // Finalize reverses the activation, sliding both panels back in from wherever they
        // currently are.
        StopAllCoroutines();
        StartCoroutine("SlideMoneyPanelProcess", true);
        StartCoroutine("SlideBackPanelProcess", true);
    }
}
