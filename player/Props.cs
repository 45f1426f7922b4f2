using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The world's props: the layer names their code asks for, the level (which hands the pooled
    /// props out when a game starts) and the junkyard's flame trap. The props' prefabs are in Pool.
    /// </summary>
    public static class Props
    {
        public static void Build()
        {
            LayerMask.SetLayerName(9, "Vehicle");
            LayerMask.SetLayerName(10, "Weapon");
            LayerMask.SetLayerName(11, "City Object");
            LayerMask.SetLayerName(12, "Dead Vehicle");
            LayerMask.SetLayerName(13, "Block");

            Level level = Node.Obj(null, "Level", typeof(Level)).GetComponent<Level>();
            level.City = Node.Obj(null, "City").transform;
            level.Place("Hostile_Police_01", 6f, 20f);
            level.Place("Explosive_Building_01", 0f, 26f);
            level.Place("Junkyard_Car_01", -6f, 26f);
            level.Place("Junkyard_Compressor_01", 0f, 150f);
            level.Place("Hostile_Police_01", 6f, 150f);

            GameObject trap = Node.Obj(level.transform, "Flame Trap", typeof(Rigidbody), typeof(BoxCollider));
            trap.tag = "Trap Flame";
            trap.GetComponent<BoxCollider>().isTrigger = true;
            trap.transform.localPosition = new Vector3(-6f, 0f, 34f);
        }
    }

    /// <summary>
    /// The level's spawner: when a game starts it puts the city's map items back, takes each prop
    /// from the pool, puts it at its place and hands it OnUsed; back in the lobby the props still
    /// out go back to the pool.
    /// </summary>
    public class Level : MonoBehaviour
    {
        public List<string> Pools = new List<string>();
        public List<Vector3> Places = new List<Vector3>();
        public Transform City;                      // its objects (the map items a game takes) are back when a game starts

        private readonly List<GameObject> _taken = new List<GameObject>();

        public void Place(string pool, float x, float z)
        {
            Pools.Add(pool);
            Places.Add(new Vector3(x, 0f, z));
        }

        private void Start()
        {
            EventManager.Instance.AddListener<EvntGameStartProcess>(OnEvent);
            EventManager.Instance.AddListener<EvntGameReturnToLobbyProcess>(OnEvent);
        }

        private void OnEvent(EvntGameStartProcess e)
        {
            if (e.Phase != EvntGameStartProcess.PhaseType.Done)
            {
                return;
            }
            ReturnProps();
            foreach (Transform item in City)
            {
                item.gameObject.SetActive(true);
            }
            for (int i = 0; i < Pools.Count; i++)
            {
                GameObject prop = ObjectPoolManager.Instance.GetGameObject(Pools[i]);
                prop.transform.localPosition = Places[i];
                prop.GetComponent<ObjectPoolEntry>().OnUsed(transform);
                _taken.Add(prop);
            }
        }

        private void OnEvent(EvntGameReturnToLobbyProcess e)
        {
            if (e.Phase == EvntGameReturnToLobbyProcess.PhaseType.Done)
            {
                ReturnProps();
            }
        }

        private void ReturnProps()
        {
            foreach (GameObject prop in _taken)
            {
                if (prop.activeSelf && prop.transform.parent == transform)
                {
                    ObjectPoolManager.Instance.ReturnGameObject(prop);
                }
            }
            _taken.Clear();
        }
    }
}
