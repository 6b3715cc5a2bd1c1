using UnityEngine;

public class Animalhunter : Worker
{

	protected override void Awake()
    {
        base.Awake();
        // Set after base.Awake so the base value is overwritten.
        m_HumanResourceType = HumanResourceType.Animalhunter;
    }

    /// <summary>
    /// An animal expert goes after the nearest reachable animal that a hunter chases off and no one
    /// is sent after yet, and spends one action on it.
    /// </summary>
    public override void StartExpertWork()
    {
        if (m_ExpertType == ExpertType.Animal)
        {
            ObstacleCreatureFake animal = null;
            float shortestDistance = float.MaxValue;
            foreach (ObstacleCreatureFake fake in FindObjectsOfType<ObstacleCreatureFake>())
            {
                if (!fake.FakeDead || fake.areAnyCreaturesSent() || !fake.getCreatureTypesList().ContainsKey(HumanResourceType.Animalhunter)) continue;
                // findPath sets m_cachedDistanceToTarget, so it is read for the animal just tested.
                if (findPath(fake, true, false) && m_cachedDistanceToTarget < shortestDistance)
                {
                    shortestDistance = m_cachedDistanceToTarget;
                    animal = fake;
                }
            }
            if (animal != null)
            {
                animal.startAction(this);
                animal.SwitchChainTick(true);
                ActionCount--;
            }
            TMPro.TextMeshPro actionCountText = m_Home.GetComponentInChildren<TMPro.TextMeshPro>();
            if (actionCountText != null)
            {
                actionCountText.text = "Actions : " + ActionCount;
            }
        }
        base.StartExpertWork();
    }
}
