using System.Collections.Generic;
using Common;
using I2.Loc;
using StandIn;
using UnityEngine;
using Vectrosity;

namespace Player
{
    /// <summary>
    /// The vehicle shop: its lobby menu (/Canvas/Lobby/Vehicle Shop), the base camp's vehicle shop
    /// room with its world-space canvas (control panel, drawn vehicle, probability graph, weight
    /// texts), and the prize box the room drops from the pool.
    /// </summary>
    public static class VehicleShop
    {
        static readonly string[] s_rarities = { "Common", "Rare", "Epic", "Legendary", "Myth" };

        public static void Build(Transform canvas)
        {
            GameObject go = Node.Ui(canvas, "Lobby/Vehicle Shop", typeof(LobbyVehicleShop));
            LobbyVehicleShop shop = go.GetComponent<LobbyVehicleShop>();
            Transform menu = Node.Inactive(Node.Ui(go.transform, "Menu")).transform;
            foreach (string r in s_rarities)
            {
                Node.Inactive(Node.Text(menu, "Variations/" + r).gameObject);
            }

            // The room is active at load, so the shop finds its canvas when the lobby wakes; the
            // lobby's first room change then hides it.
            GameObject room = Node.Obj(Engine.FindAny("/BaseCamp").transform, "Rooms/Vehicle Shop", typeof(BaseCampVehicleShopRoom));
            room.SetActive(true);
            Transform roomCanvas = Node.Ui(room.transform, "Canvas").transform;

            Transform panel = Node.Ui(roomCanvas, "Control Panel").transform;
            Node.Button(panel, "Purchase Button", shop.ActivatePickMachine);
            Node.Text(panel, "Purchase Button/Text");
            Localize label = Node.Get<Localize>(panel, "Purchase Button/Text");
            label.Term = "Lobby/vs_purchase";
            label.LocalizeEvent.AddListener(shop.OnModifyLocalizationPurchase);
            Node.Inactive(Node.Button(panel, "Proceed Button", shop.FinalizePickProcess).gameObject);
            Node.Inactive(Node.Text(panel, "Busy Message").gameObject);
            Node.Text(roomCanvas, "Drawn Vehicle/Name");
            Node.Image(roomCanvas, "Drawn Vehicle/Icon");
            Node.Inactive(roomCanvas.Find("Drawn Vehicle").gameObject);

            // The graph's points are indexed by Rarity (Common = 1): point 0 is the line's start,
            // point r the right end of rarity r's share.
            Node.Rect(roomCanvas, "Graph", 500f, 30f);
            List<Vector2> points = new List<Vector2>();
            for (int i = 0; i <= s_rarities.Length; i++) points.Add(Vector2.zero);
            Node.Get<VectorObject2D>(roomCanvas, "Graph").vectorLine = new VectorLine("Graph", points, 30f);
            foreach (string r in s_rarities)
            {
                Node.Text(roomCanvas, "Texts/" + r);
            }
        }

        /// <summary>The prize box: a success clip (Picked, then Open) and a failure clip (Result=1).</summary>
        public static GameObject GachaBoxPrefab()
        {
            GameObject prefab = Engine.NewPrefab("Gacha_Box_01", typeof(EventController), typeof(GachaBox));
            Animator mesh = Node.Obj(prefab.transform, "Mesh", typeof(Animator), typeof(AnimationEventRelay)).GetComponent<Animator>();
            mesh.AddClip("Picked", 1f, "Picked", Relay(1f, "End_Picked"));
            mesh.AddClip("Open", 1.5f, "Open", Relay(0.5f, "Open"), Relay(1.5f, "End_Open"));
            mesh.AddClip("Fail", 1.5f, "Result=1", Relay(1.5f, "End_Fail"));
            return prefab;
        }

        static AnimationEvent Relay(float time, string name)
        {
            return new AnimationEvent(time, "OnAnimationEvent", name);
        }
    }
}
