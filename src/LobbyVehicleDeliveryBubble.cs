/*
 * Collects the parts of a bubble that lists up to Common.Globals.MaxDeliveryVehicleCount delivery
 * vehicles. Awake builds three parallel arrays with one slot per entry: the background image, the
 * vehicle icon and the rarity text. Child entries are numbered from 1 (Entries/1, Entries/2, ...)
 * while slots start at 0, and a missing child leaves its slot null. GetRarityBackground maps a
 * 1-based rarity onto the inspector-assigned RarityBackgrounds sprites.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LobbyVehicleDeliveryBubble : MonoBehaviour
{
    /// <summary>
    /// Assigned in the inspector; index 0 holds the sprite for rarity 1.
    /// </summary>
    public Sprite[] RarityBackgrounds;

    private Image[]             _imgRarityBackgrounds;
    private Image[]             _imgVehicleIcons;
    private TextMeshProUGUI[]   _txtVehicleRarities;

    // -----------------------------------------------------------------------------------

    private void Awake()
    {
        InitializeRarityBackgrounds();
        InitializeVehicleIcons();
        InitializeRarityTexts();
    }

    private void OnEnable()
    {
    }

    // -----------------------------------------------------------------------------------

    private void InitializeRarityBackgrounds()
    {
        var sb = ResourceManager.Instance.StringBuilder;
        // If the shared builder is null, the array is never created and stays null.
        if( sb == null )
        {
            return;
        }

        var deliveryCount = Common.Globals.MaxDeliveryVehicleCount;
        _imgRarityBackgrounds = new Image[deliveryCount];

        // Slot i is read from child Entries/{i+1}, so slot 0 is Entries/1.
        for( int i = 0; i < deliveryCount; i++ )
        {
            sb.Length = 0;
            sb.AppendFormat("Entries/{0}", i+1);
            var tr = transform.Find(sb.ToString());
            if( tr == null )
            {
                continue;
            }

            _imgRarityBackgrounds[i] = tr.GetComponent<Image>();
        }
    }

    private void InitializeVehicleIcons()
    {
        var sb = ResourceManager.Instance.StringBuilder;
        if( sb == null )
        {
            return;
        }

        var deliveryCount = Common.Globals.MaxDeliveryVehicleCount;
        _imgVehicleIcons = new Image[deliveryCount];

        for( int i = 0; i < deliveryCount; i++ )
        {
            sb.Length = 0;
            // Icons sit under each numbered entry, in the same slot order as the backgrounds.
            sb.AppendFormat("Entries/{0}/Icon", i+1);
            var tr = transform.Find(sb.ToString());
            if( tr == null )
            {
                continue;
            }

            _imgVehicleIcons[i] = tr.GetComponent<Image>();
        }
    }

    private void InitializeRarityTexts()
    {
        var sb = ResourceManager.Instance.StringBuilder;
        if( sb == null )
        {
            return;
        }

        var deliveryCount = Common.Globals.MaxDeliveryVehicleCount;
        _txtVehicleRarities = new TextMeshProUGUI[deliveryCount];

        for( int i = 0; i < deliveryCount; i++ )
        {
            sb.Length = 0;
            // Rarity texts use the same numbering, so slot i of all three arrays describes the
            // same entry.
            sb.AppendFormat("Entries/{0}/Rarity", i+1);
            var tr = transform.Find(sb.ToString());
            if( tr == null )
            {
                continue;
            }

            _txtVehicleRarities[i] = tr.GetComponent<TextMeshProUGUI>();
        }
    }

    private Sprite GetRarityBackground(int rarity)
    {
        if( RarityBackgrounds == null )
        {
            return null;
        }
        // A rarity above the sprite count returns null. For example, with 3 sprites, rarity 3
        // reads index 2 and rarity 4 gives null.
        if( RarityBackgrounds.Length < rarity )
        {
            return null;
        }

        return RarityBackgrounds[rarity - 1];
    }
}
