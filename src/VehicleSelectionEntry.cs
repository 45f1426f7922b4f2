/*
 * Displays one vehicle as a pooled tile in a scrolling list, showing its icon, its rarity and its
 * owned, rented, locked and new states. OnUsed looks the vehicle up by VehicleDataKey, fills the
 * tile and subscribes to the acquired-vehicle event, and OnReturnToObjectPool removes that
 * subscription, so the tile listens only while it is in use. Drag events are passed on to the
 * enclosing ScrollRect so that the list scrolls when a drag starts on a tile. The horizontal drag
 * distance then decides whether a later click still counts as a tap that queues a vehicle
 * selection event.
 */
using GameDataEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VehicleSelectionEntry : SelectionEntry, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler {

    #region VARIABLES
    [HideInInspector]
    public string VehicleDataKey = string.Empty;

    private GameObject _selected = null;
    private GameObject _owned = null;
    private GameObject _newIcon = null;
    private GameObject _locked = null;
    private GameObject _rentedKey = null;
    private GameObject _rentedBack = null;
    private Image _icon = null;
    private Image _imgRarityBadge = null;
    /// <summary>
    /// Looked up again on every OnUsed, because the tile may be placed under a different parent
    /// each time.
    /// </summary>
    private ScrollRect _srParent = null;

    private GDEVehicleData _vehicleData = null;
    /// <summary>
    /// Signed sum of the horizontal drag deltas since the last pointer down or drag start.
    /// </summary>
    private float _draggingDistance = 0f;
    #endregion VARIABLES

    #region PROPERTIES
    public GDEVehicleData VehicleData { get { return this._vehicleData; } }
    #endregion PROPERTIES

    #region MonoBehaviour
    protected override void Awake() {
        base.Awake();

        // The highlight and the lock start hidden; OnUsed and OnSelected set them afterwards.
        var trans_x = this.transform.Find("Selected");
        if (trans_x != null) {
            this._selected = trans_x.gameObject;
            if (this._selected != null) {
                this._selected.SetActive(false);
            }
        }

        trans_x = this.transform.Find("Owned Back");
        if (trans_x != null) {
            this._owned = trans_x.gameObject;
        }

        trans_x = this.transform.Find("Rental Back");
        if (trans_x != null) {
            this._rentedBack = trans_x.gameObject;
        }

        trans_x = this.transform.Find("Lock");
        if (trans_x != null) {
            this._locked = trans_x.gameObject;
            if (this._locked != null) {
                this._locked.SetActive(false);
            }
        }

        trans_x = this.transform.Find("Rental Key");
        if (trans_x != null) {
            this._rentedKey = trans_x.gameObject;
        }

        trans_x = this.transform.Find("Icon");
        if (trans_x != null) {
            this._icon = trans_x.GetComponent<Image>();
        }

        trans_x = this.transform.Find("New Icon");
        if (trans_x != null) {
            this._newIcon = trans_x.gameObject;
        }
        
        trans_x = this.transform.Find("Rarity Badge");
        if (trans_x != null) {
            this._imgRarityBadge = trans_x.GetComponent<Image>();
        }
    }
    #endregion // MonoBehaviour

    #region OBJECTPOOL_FUNCTION
    public override void OnUsed(Transform parent) {
        base.OnUsed(parent);

        this._srParent = this.GetComponentInParent<ScrollRect>();

        // When the key has no data, the method returns before any display or listener setup, so
        // the tile keeps whatever it showed before and receives no acquired-vehicle updates.
        if (CoreManager.Instance.GetVehicleData(this.VehicleDataKey, out this._vehicleData) == false) {
            return;
        }

        if (this._icon != null) {
            this._icon.sprite = ResourceManager.Instance.GetVehicleIcon(this._vehicleData.icon_index);
        }

        if (this._selected != null) {
            this._selected.SetActive(false);
        }

        if (this._newIcon != null) {
            this._newIcon.SetActive(CoreManager.Instance.IsBrandNewVehicle(this.VehicleDataKey));
        }

        if (this._imgRarityBadge != null) {
            var rarity = GameLogicUtility.ConvertToRarity(this._vehicleData.rarity);
            this._imgRarityBadge.sprite = ResourceManager.Instance.GetRarityBadge(rarity);
        }

        var is_owned = CoreManager.Instance.IsOwnedVehicle(this.VehicleDataKey);
        if (this._owned != null) {
            this._owned.SetActive(is_owned);
        }

        var is_rented = false;
        // A non-negative RentedSlotIndex means a rental is active, and this tile counts as rented
        // when the rental shop's vehicle in that slot has this key.
        var rented_index = CoreManager.Instance.RentedSlotIndex;
        if (rented_index >= 0) {
            var rented_vehicle_key = CoreManager.Instance.GetRentalShopVehicleKey(rented_index);
            is_rented = this.VehicleDataKey.Equals(rented_vehicle_key);
        }

        if (this._locked != null) {
            // The tile is locked only when it is neither owned nor rented; for example, a vehicle
            // that is not owned but is rented hides the lock and shows both rental markers.
            this._locked.SetActive((is_owned == false) && (is_rented == false));
        }

        if (this._rentedKey != null) {
            this._rentedKey.SetActive(is_rented);
        }

        if (this._rentedBack != null) {
            this._rentedBack.SetActive(is_rented);
        }

        EventManager.Instance.AddListener<EvntLobbyAcquiredVehicle>(this.OnEvent);
    }

    public override void OnReturnToObjectPool() {
        base.OnReturnToObjectPool();

        EventManager.Instance.RemoveListener<EvntLobbyAcquiredVehicle>(this.OnEvent);
    }
    #endregion // OBJECTPOOL_FUNCTION

    #region FUNCTION
    public override void OnSelected() {
        if (this._selected != null) {
            this._selected.SetActive(true);
        }

        // Selecting a brand-new vehicle clears its badge here and asks CoreManager to record it as
        // touched.
        if (CoreManager.Instance.IsBrandNewVehicle(this.VehicleDataKey)) {
            if (this._newIcon != null) {
                this._newIcon.SetActive(false);
            }

            CoreManager.Instance.RequestMarkVehicleTouched(this.VehicleDataKey);
        }
    }

    public override void OnDeselected() {
        if (this._selected != null) {
            this._selected.SetActive(false);
        }

        // The new badge is hidden on deselection whether or not the vehicle is still brand new.
        if (this._newIcon != null) {
            this._newIcon.SetActive(false);
        }
    }
    #endregion FUNCTION

    #region INTERFACE_CALLBACK
    public void OnPointerDown(PointerEventData eventData) {
        this._draggingDistance = 0f;
    }

    public void OnPointerUp(PointerEventData eventData) {}

    public void OnPointerClick(PointerEventData eventData) {
        if (this._vehicleData == null) {
            return;
        }

        // 드래깅 거리가 임계치를 넘어서면, Click으로 처리하지 않는다.
        if (Mathf.Abs(this._draggingDistance) > 30f) {
            return;
        }

        var feedback_data = EventManager.Instance.GetEvent<EvntInputSelectVehicle>();
        if (feedback_data != null) {
            feedback_data.Index = this.Index;
            feedback_data.BrandName = this._vehicleData.brand;
            feedback_data.VehicleKey = this._vehicleData.Key;
            EventManager.Instance.QueueEvent(feedback_data);
        }
    }

    public void OnBeginDrag(PointerEventData eventData) {
        if (this._srParent != null) {
            // Forwarding lets the ScrollRect scroll even though the drag began on this tile, which
            // as a drag handler would otherwise take the drag events itself.
            this._srParent.OnBeginDrag(eventData);
        }

        this._draggingDistance = 0f;
    }

    public void OnDrag(PointerEventData eventData) {
        if (this._srParent != null) {
            this._srParent.OnDrag(eventData);
        }

        // The sum is signed, so a drag of 50 right and then 40 left nets 10 and the following
        // click still counts; only net horizontal motion beyond 30 suppresses the click.
        this._draggingDistance += eventData.delta.x;
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (this._srParent != null) {
            this._srParent.OnEndDrag(eventData);
        }
    }
    #endregion // INTERFACE_CALLBACK

    #region CALLBACK
    /// <summary>
    /// Refreshes owned, rented, locked and new states only in the garage menu and only for the
    /// tile showing the current vehicle.
    /// </summary>
    private void OnEvent(EvntLobbyAcquiredVehicle e) {
        if (UIManager.Instance.CurrentLobbyMenuType != Common.LobbyMenuType.Garage) {
            return;
        }

        if (this._vehicleData == null) {
            return;
        }

        var current_vehicle = CoreManager.Instance.CurrentVehicleData;
        if (current_vehicle == null) {
            return;
        }

        if (current_vehicle.Key.Equals(this._vehicleData.Key) == false) {
            return;
        }

        var is_owned = CoreManager.Instance.IsOwnedVehicle(this._vehicleData.Key);
        var is_new_vehicle = CoreManager.Instance.IsBrandNewVehicle(this._vehicleData.Key);
        var rented_index = CoreManager.Instance.RentedSlotIndex;
        // The short-circuit keeps GetRentalShopVehicleKey from being called with a negative index.
        var is_rented = (rented_index >= 0) &&
            this._vehicleData.Key.Equals(CoreManager.Instance.GetRentalShopVehicleKey(rented_index));

        if (this._locked != null) {
            this._locked.SetActive((is_owned == false) && (is_rented == false));
        }

        if (this._rentedKey != null) {
            this._rentedKey.SetActive(is_rented);
        }

        if (this._rentedBack != null) {
            this._rentedBack.SetActive(is_rented);
        }

        if (this._owned != null) {
            this._owned.SetActive(is_owned == true);
        }

        if (this._newIcon != null) {
            // Unlike OnDeselected, this shows the new badge again while the vehicle is still brand
            // new.
            this._newIcon.SetActive(true == is_new_vehicle);
        }
    }
    #endregion // CALLBACK
}
