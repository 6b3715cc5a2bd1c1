/*
 * Finishing the obstacle's action also deactivates its assigned creature spawner, when one is set.
 */
using UnityEngine;

public class Alarm : Obstacle 
{
    [SerializeField] public CreatureSpawner m_Spawner;

    protected override void OnActionFinish() 
    {
        base.OnActionFinish();

        if(m_Spawner != null) {
            m_Spawner.DeactivateSpawner();
        }
    }

}
