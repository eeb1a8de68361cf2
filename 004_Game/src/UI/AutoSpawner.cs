/*
 * Spawns its Prefab aligned under this object when Start runs.
 */
using UnityEngine;

namespace UI {

    public class AutoSpawner : MonoBehaviour {

        [SerializeField] GameObject Prefab;

        void Start() {
            UIHelper.CreateAligned(Prefab, transform);
        }

    }

}
