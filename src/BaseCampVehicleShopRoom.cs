using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The vehicle shop's room (/BaseCamp/Rooms/Vehicle Shop). When a draw begins it drops a prize box
/// from the pool ("Gacha_Box_01") into the room; the box's animation opens it and tells the shop.
/// When the box opens the room's canvas shows the drawn vehicle (Canvas/Drawn Vehicle: its name
/// and icon) until the draw is finalized.
/// </summary>
public class BaseCampVehicleShopRoom : MonoBehaviour
{
    public string GachaBoxPoolName = "Gacha_Box_01";

    private GameObject _drawnVehicle;
    private TextMeshProUGUI _txtDrawnName;
    private Image _imgDrawnIcon;

    private void Awake()
    {
        Transform tr = transform.Find("Canvas/Drawn Vehicle");
        if (tr != null)
        {
            _drawnVehicle = tr.gameObject;
            _txtDrawnName = tr.Find("Name").GetComponent<TextMeshProUGUI>();
            _imgDrawnIcon = tr.Find("Icon").GetComponent<Image>();
        }

        EventManager.Instance.AddListener<EvntLobbyVehicleShopActivate>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbyVehicleShopResult>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbyVehicleShopFinalize>(OnEvent);
    }

    private void OnEvent(EvntLobbyVehicleShopResult e)
    {
        if (_drawnVehicle == null || e.PickedVehicleData == null)
        {
            return;
        }

        _txtDrawnName.SetText(e.PickedVehicleData.name);
        _imgDrawnIcon.sprite = ResourceManager.Instance.GetVehicleIcon(e.PickedVehicleData.icon_index);
        _drawnVehicle.SetActive(true);
    }

    private void OnEvent(EvntLobbyVehicleShopFinalize e)
    {
        if (_drawnVehicle != null)
        {
            _drawnVehicle.SetActive(false);
        }
    }

    private void OnEvent(EvntLobbyVehicleShopActivate e)
    {
        GameObject go = ObjectPoolManager.Instance.GetGameObject(GachaBoxPoolName);
        if (go == null)
        {
            return;
        }

        GachaBox box = go.GetComponent<GachaBox>();
        if (box == null)
        {
            ObjectPoolManager.Instance.ReturnGameObject(go);
            return;
        }

        // The draw has already picked its vehicle, so the box always plays its success clip.
        box.Picked    = true;
        box.FailIndex = 0;
        box.OnUsed(transform);
    }
}
