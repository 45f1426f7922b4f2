using StandIn;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The world's props in a new player's first game. The level puts the police at z 20, the
    /// building at 26 with the wreck beside it, the crusher with a second police under it at 150;
    /// the car drives on at 20 a second once the countdown ends, about 5.5 s after the start tap.
    /// </summary>
    public class PropsTests
    {
        static readonly string[] Start =
        {
            "wait 3", "click /Canvas/Lobby/Main Menu/Panel/Menu Panel/Platform Button", "wait 1",
            "click /Canvas/Lobby/Platform Selection/Panel/Game Start Button",
        };
        const string Health = "show /Canvas/InGame/Health Bar";

        [Fact]
        public void WreckBurnsOnAFlameTrapThenABlastThrowsItAndItBlowsUp()
        {
            using (RankingServer server = RankingServer.Start())
            using (Play play = new Play())
            {
                play.Do(Start);
                string screen = play.Do("wait 6.5", "touch /Level/Junkyard_Car_01 /Level/Flame Trap", "wait 0.5",
                    "show /Level/Junkyard_Car_01", "show /Canvas/InGame/Top Bar/Right/Like", "show /Game Manager");
                GameObject wreck = GameObject.Find("/Level/Junkyard_Car_01");
                Assert.Contains("Mesh  materials=Vehicle Destroyed", screen);
                Assert.Contains("Count  \"3\"", screen);
                Assert.Contains("Explosion_5_01", screen);
                Assert.Equal(LayerMask.NameToLayer("Dead Vehicle"), wreck.transform.Find("Mesh").gameObject.layer);

                Assert.Contains("Junkyard_Car_01", play.Do("touch /Player Vehicle /Level/Explosive_Building_01", "wait 1.4", "show /Level"));
                Assert.NotEqual(Vector3.zero, wreck.GetComponent<Rigidbody>().velocity);
                Assert.DoesNotContain("Junkyard_Car_01", play.Do("wait 0.2", "show /Level"));
                Assert.Contains("Count  \"3\"", play.Do("wait 0.5", "show /Canvas/InGame/Top Bar/Right/Like"));
            }
        }

        /// <summary>The next game's wreck is whole again: its paint and its layer are back.</summary>
        [Fact]
        public void WreckComesBackWholeInTheNextGame()
        {
            using (RankingServer server = RankingServer.Start())
            using (Play play = new Play())
            {
                play.Do(Start);
                play.Do("wait 6.5", "touch /Level/Junkyard_Car_01 /Level/Flame Trap");
                CoreManager.Instance.ReturnToLobby();
                play.Do("wait 3");
                play.Do(Start);
                string screen = play.Do("wait 1", "show /Level/Junkyard_Car_01");
                Assert.Contains("Mesh  materials=Wreck Paint (Instance)", screen);
                Assert.Equal(LayerMask.NameToLayer("City Object"), GameObject.Find("/Level/Junkyard_Car_01/Mesh").layer);
            }
        }

        /// <summary>
        /// The crusher slams every second: the police under it takes 150 at the first slam, none at
        /// the next two, 150 again 3 s on; the car passing under it takes 150 once.
        /// </summary>
        [Fact]
        public void CrusherHurtsWhatIsUnderItOnceEvery3Seconds()
        {
            using (RankingServer server = RankingServer.Start())
            using (Play play = new Play())
            {
                play.Do(Start);
                Assert.Contains("fill=0.50", play.Do("wait 4.5", "show /Canvas 3D"));
                Assert.Contains("fill=0.00", play.Do("wait 1", "show /Canvas 3D"));
                Assert.Contains("\"50/200\"", play.Do("wait 8", Health));
                Assert.Contains("\"50/200\"", play.Do("wait 3", Health));
            }
        }

        /// <summary>Touched by the car, the building explodes once (80 to the car), burns 3 s, then lies in rubble.</summary>
        [Fact]
        public void ExplosiveBuildingExplodesOnceBurnsAndTurnsToRubble()
        {
            using (RankingServer server = RankingServer.Start())
            using (Play play = new Play())
            {
                play.Do(Start);
                string screen = play.Do("wait 6.5", "touch /Player Vehicle /Level/Explosive_Building_01",
                    "touch /Player Vehicle /Level/Explosive_Building_01", Health, "show /Level/Explosive_Building_01");
                Assert.Contains("\"120/200\"", screen);
                Assert.Contains("sound: Explosion_Building_01", screen);
                Assert.Contains("Blaze", screen);
                Assert.Contains("Bomb Explosion 1", screen);
                Assert.DoesNotContain("Bomb 1", screen);

                screen = play.Do("wait 3.2", "show /Level/Explosive_Building_01");
                Assert.Contains("Destroyed", screen);
                Assert.Contains("sound: Explosion_Building_02", screen);
                Assert.Contains("Building Change", screen);
                Assert.DoesNotContain("Normal", screen);
                Assert.DoesNotContain("Bomb Explosion 1", screen);
            }
        }

        /// <summary>
        /// The police by the road: its HP bar falls with a crash (20) and the building's blast (80);
        /// once the car has left it behind it goes, with its bar, as does the crushed one.
        /// </summary>
        [Fact]
        public void HostilePoliceShowsItsHealthAndGoesWithItsBar()
        {
            using (RankingServer server = RankingServer.Start())
            using (Play play = new Play())
            {
                play.Do(Start);
                string screen = play.Do("wait 6.5", "touch /Player Vehicle /Level/Hostile_Police_01", "show /Canvas 3D", "show /Game Manager");
                Assert.Contains("fill=0.93", screen);
                Assert.Contains("Count  \"-20\"", screen);
                Assert.Contains("fill=0.67", play.Do("touch /Player Vehicle /Level/Explosive_Building_01", "wait 0.1", "show /Canvas 3D"));

                screen = play.Do("wait 2", "show /Level", "show /Canvas 3D");
                Assert.DoesNotContain("Hostile_Police_01", screen);
                Assert.DoesNotContain("HP_Bar_01", screen);
            }
        }

        /// <summary>
        /// Taken from the pool as their spawners would: the popup pops over its world point and goes
        /// after 3 s; the bubble types its script under the game time and stays active 8 s.
        /// </summary>
        [Fact]
        public void NearMissPopsAndGoesAndSpeechBubbleTypesItsScript()
        {
            using (RankingServer server = RankingServer.Start())
            using (Play play = new Play())
            {
                play.Do(Start);
                play.Do("wait 7.5");
                NearMissController popup = ObjectPoolManager.Instance.GetGameObject("Near_Miss_01").GetComponent<NearMissController>();
                popup.Position = GameObject.Find("/Player Vehicle").transform.position;
                popup.OnUsed(UIManager.Instance.RttrCanvas3D);
                InGameSpeechBubble bubble = ObjectPoolManager.Instance.GetGameObject("Speech_Bubble_01").GetComponent<InGameSpeechBubble>();
                bubble.Script = "Nice one!";
                bubble.OnUsed(GameObject.Find("/Canvas/InGame").transform);

                Assert.Contains("Near_Miss_01  pos=(640, 211.05)  scale=(1.33, 1.33, 1.33)", play.Do("wait 0.1", "show /Canvas 3D"));
                string screen = play.Do("wait 0.5", "show /Canvas 3D", "show /Canvas/InGame/Speech_Bubble_01");
                Assert.Contains("Near_Miss_01  pos=(640, -163.21)\n", screen);
                Assert.Contains("Time  \"00:01\"", screen);
                Assert.Contains("Script  \"Nice one!\"", screen);

                Assert.DoesNotContain("Near_Miss_01", play.Do("wait 2.5", "show /Canvas 3D"));
                Assert.True(bubble.Activated);
                play.Do("wait 6");
                Assert.False(bubble.Activated);
            }
        }
    }
}
