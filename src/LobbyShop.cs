using GameDataEditor;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shop (/Canvas/Lobby/Shop): star packs bought with money (tab 1, category Normal) and like
/// packs bought with stars (tab 2, category Base). Under "Panel": "Tabs/Star" and "Tabs/Like"
/// buttons, "Close Button", "Product Selection" (the list) and "Waiting" (shown while a purchase
/// runs); "Background" dims the lobby behind it.
/// </summary>
public class LobbyShop : MonoBehaviour
{
    private GameObject         _panel            = null;
    private GameObject         _background       = null;
    private GameObject         _waiting          = null;
    private Button             _starTab          = null;
    private Button             _likeTab          = null;
    private LobbyShopSelection _productSelection = null;
    private GUIModalDialogue   _modal            = null;
    private int                _tab              = 1;

    /// <summary>
    /// A purchase through the store is running; the back key waits for it.
    /// </summary>
    public bool IAPInProgress { get; private set; }

    private void Awake()
    {
        _panel      = GameLogicUtility.FindObject(transform, "Panel");
        _background = GameLogicUtility.FindObject(transform, "Background");
        _waiting    = GameLogicUtility.FindObject(transform, "Panel/Waiting");

        _starTab = FindButton("Panel/Tabs/Star", delegate { ShowTab(1); });
        _likeTab = FindButton("Panel/Tabs/Like", delegate { ShowTab(2); });
        FindButton("Panel/Close Button", HidePanel);

        Transform tr = transform.Find("Panel/Product Selection");
        if (tr != null)
        {
            _productSelection = tr.GetComponent<LobbyShopSelection>();
        }

        _modal = FindObjectOfType(typeof(GUIModalDialogue)) as GUIModalDialogue;

        EventManager.Instance.AddListener<EvntInputSelectShopProduct>(OnEvent);
    }

    private Button FindButton(string path, UnityEngine.Events.UnityAction onClick)
    {
        Transform tr = transform.Find(path);
        Button button = (tr != null) ? tr.GetComponent<Button>() : null;
        if (button != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    //---------------------------------------------------------------------------------------------------
    // Interface
    //---------------------------------------------------------------------------------------------------
    public bool IsOpenPanel()
    {
        return _panel != null && _panel.activeSelf;
    }

    /// <summary>
    /// Opens the shop on a tab: 1 = star packs, 2 = like packs.
    /// </summary>
    public void ShowPanel(int tab)
    {
        if (_panel != null) _panel.SetActive(true);
        if (_background != null) _background.SetActive(true);
        if (_waiting != null) _waiting.SetActive(IAPInProgress);

        ShowTab(tab);
    }

    public void HidePanel()
    {
        if (_panel != null) _panel.SetActive(false);
        if (_background != null) _background.SetActive(false);
    }

    //---------------------------------------------------------------------------------------------------
    // Inner
    //---------------------------------------------------------------------------------------------------
    private void ShowTab(int tab)
    {
        _tab = (tab == 2) ? 2 : 1;

        // The open tab's button is the one that can't be pressed.
        if (_starTab != null) _starTab.interactable = (_tab != 1);
        if (_likeTab != null) _likeTab.interactable = (_tab != 2);

        if (_productSelection != null)
        {
            _productSelection.LoadProductEntries((_tab == 1) ? Category.Normal : Category.Base);
        }
    }

    private void OnPurchaseDone(bool paid)
    {
        IAPInProgress = false;
        if (_waiting != null) _waiting.SetActive(false);

        if (paid)
        {
            // A pack that removes ads takes the "No Ads" badges away.
            if (IsOpenPanel()) ShowTab(_tab);
            return;
        }

        if (_modal != null)
        {
            _modal.ShowDialogue(ScriptLocalization.Get("Shop/purchase_failed").Replace("\\n", "\n"), null);
        }
    }

    //---------------------------------------------------------------------------------------------------
    // Events
    //---------------------------------------------------------------------------------------------------
    /// <summary>
    /// A tapped pack: a star pack is bought through the store, a like pack with stars.
    /// </summary>
    private void OnEvent(EvntInputSelectShopProduct e)
    {
        if (IAPInProgress || !IsOpenPanel())
        {
            return;
        }

        GDEInAppPurchaseData data = CoreManager.Instance.FindProduct(e.ProductID);
        if (data == null)
        {
            return;
        }

        switch ((Category)data.category)
        {
            case Category.Normal:
                IAPInProgress = true;
                if (_waiting != null) _waiting.SetActive(true);
                IAPManager.Instance.Purchase(data.id, OnPurchaseDone);
                break;

            case Category.Base:
                if (!CoreManager.Instance.BuyProductByStar(data.id) && _modal != null)
                {
                    string message = ScriptLocalization.Get("Lobby/modal_not_enough_star").Replace("\\n", "\n");
                    _modal.ShowDialogue(message, delegate { ShowTab(1); }, null);
                }
                break;
        }
    }
}
