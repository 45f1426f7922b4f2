/*
 * Displays one in-app purchase product as a pooled list tile and reports taps on it. Awake caches
 * child objects by fixed paths, each of them optional. OnUsed fills those objects from IAPData,
 * which has to be assigned before the entry is taken from the pool, because OnUsed returns early
 * when it is null. A click queues a shop-product selection event carrying the product id, and both
 * selection callbacks do nothing.
 */
using GameDataEditor;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShopSelectionEntry : SelectionEntry, IPointerDownHandler, IPointerClickHandler {

    #region VARIABLES
    /// <summary>
    /// Read by OnUsed and SendSelectionEvent; when it is null, OnUsed stops before touching any
    /// child, so a reused tile keeps its old contents.
    /// </summary>
    [HideInInspector]
    public GDEInAppPurchaseData IAPData = null;

    private GameObject _starBanner = null;
    private GameObject _likeBanner = null;
    private GameObject _bonus = null;
    private GameObject _noAds = null;
    private Image _imgIcon = null;
    private TextMeshProUGUI _txtName = null;
    private TextMeshProUGUI _txtPrice = null;
    private TextMeshProUGUI _txtBonus = null;
    #endregion // VARIABLES

    #region PROPERTIES
    #endregion // PROPERTIES

    #region MonoBehaviour
    protected override void Awake() {
        base.Awake();

        var trans_x = this.transform.Find("Icon");
        if(trans_x != null) {
            this._imgIcon = trans_x.GetComponent<Image>();
        }

        trans_x = this.transform.Find("No Ads");
        if(trans_x != null) {
            this._noAds = trans_x.gameObject;
        }

        trans_x = this.transform.Find("Bonus");
        if(trans_x != null) {
            this._bonus = trans_x.gameObject;
        }

        trans_x = this.transform.Find("Bonus/Count");
        if(trans_x != null) {
            this._txtBonus = trans_x.GetComponent<TextMeshProUGUI>();
        }
        
        trans_x = this.transform.Find("Title/Star Banner");
        if(trans_x != null) {
            this._starBanner = trans_x.gameObject;
        }

        trans_x = this.transform.Find("Title/Like Banner");
        if (trans_x != null) {
            this._likeBanner = trans_x.gameObject;
        }

        trans_x = this.transform.Find("Title/Name");
        if(trans_x != null) {
            this._txtName = trans_x.GetComponent<TextMeshProUGUI>();
        }

        trans_x = this.transform.Find("Price/Count");
        if(trans_x != null) {
            this._txtPrice = trans_x.GetComponent<TextMeshProUGUI>();
        }
    }
    #endregion MonoBehaviour

    #region OBJECTPOOL_FUNCTION
    public override void OnUsed(Transform parent) {
        base.OnUsed(parent);

        if (this.IAPData == null) {
            return;
        }

        // The shared StringBuilder is cleared with Length = 0 before each use, because other code
        // works with the same instance; if it is null, the bonus and base-price texts are left
        // unchanged.
        var sb = ResourceManager.Instance.StringBuilder;

        if (this._imgIcon != null) {
            this._imgIcon.sprite = ResourceManager.Instance.GetIAPShopItemIcon(this.IAPData.icon_index);
        }

        // Normal products show the star banner, and every other category shows the like banner.
        var is_category_normal = (this.IAPData.category == (int)Category.Normal);

        if (this._starBanner != null) {
            this._starBanner.SetActive(is_category_normal);
        }

        if (this._likeBanner != null) {
            this._likeBanner.SetActive(!is_category_normal);
        }

        if (this._txtName != null) {
            // The localized name's {VALUE} placeholder receives the total including the bonus; a
            // count of 1000 and a bonus_count of 200 give 1,200 under a culture that groups digits
            // with commas.
            var count = this.IAPData.count + this.IAPData.bonus_count;
            var str = I2.Loc.ScriptLocalization.Get(this.IAPData.name);
            this._txtName.SetText(str.Replace("{VALUE}", count.ToString("N0")));
        }

        // The bonus badge shows bonus_percent followed by a percent sign, so 20 gives 20%, and the
        // badge is hidden when the bonus count is zero or below.
        if (this.IAPData.bonus_count > 0) {
            if (this._bonus != null) {
                this._bonus.SetActive(true);
            }

            if (this._txtBonus != null) {
                if (sb != null) {
                    sb.Length = 0;
                    sb.AppendFormat("{0}%", this.IAPData.bonus_percent);
                    this._txtBonus.SetText(sb.ToString());
                }
            }
        }
        else {
            if (this._bonus != null) {
                this._bonus.SetActive(false);
            }
        }

        if (this._txtPrice != null) {
            // Normal products show the store price looked up by product id. Base products show an
            // inline TextMeshPro sprite from index 0 followed by the price with digit grouping.
            // Any other category leaves the price text as it was.
            switch((Category)this.IAPData.category) {
                case Category.Normal:
                    this._txtPrice.SetText(IAPManager.Instance.GetPrice(this.IAPData.id));
                    break;

                case Category.Base:
                    if (sb != null) {
                        sb.Length = 0;
                        sb.AppendFormat("<sprite=0> {0:N0}", this.IAPData.price);
                        this._txtPrice.SetText(sb.ToString());
                    }
                    break;
            }
        }

        if (this._noAds != null) {
            // The no-ads badge appears only when the product grants no-ads and the player does not
            // already have it.
            this._noAds.SetActive((CoreManager.Instance.NoAds == false) && (this.IAPData.no_ads == true));
        }
    }
    #endregion // OBJECTPOOL_FUNCTION

    #region FUNCTION
    public override void OnSelected() { }
    public override void OnDeselected() { }

    private void SendSelectionEvent() {
        // Nothing is queued if EventManager returns no event object.
        var feedback_data = EventManager.Instance.GetEvent<EvntInputSelectShopProduct>();
        if (feedback_data == null) {
            return;
        }

        feedback_data.ProductID = this.IAPData.id;
        EventManager.Instance.QueueEvent(feedback_data);
    }
    #endregion // FUNCTION

    #region INTERFACE_CALLBACK
    public void OnPointerDown(PointerEventData eventData) { }

    public void OnPointerClick(PointerEventData eventData) {
        this.SendSelectionEvent();
    }
    #endregion // INTERFACE_CALLBACK

    #region CALLBACK
    #endregion // CALLBACK
}
