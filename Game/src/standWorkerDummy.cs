/*
 * On Awake, swaps itself for the assigned prefab at the same position, parent and scale. It
 * connects the new object to the parent's Stand and destroys itself; without a prefab it stays.
 */
using UnityEngine;

public class standWorkerDummy : MonoBehaviour {

    public GameObject standWorkerPrefab;

    private void Awake() {
        if (standWorkerPrefab != null) {
            GameObject standWorker = Instantiate(standWorkerPrefab, this.transform.position, Quaternion.identity) as GameObject;
            standWorker.transform.parent = this.transform.parent;
            standWorker.transform.localScale = this.transform.localScale;
            (standWorker.transform.parent.GetComponent<Stand>()).ConnectStandWorker(standWorker);

            Destroy(this.gameObject);
        }
    }
}
