/*
 * Stand for animal hunters; it sets its worker name and type before base Start runs, and it is
 * never damageable.
 */
using UnityEngine;


public class Animalstand : Creaturestand
{
    protected override void Start()
    {
        m_WorkerName = "Animalhunter";
        m_WorkerType = HumanResourceType.Animalhunter;
        base.Start();
    }

    public override bool IsDamageable()
    {
        return false;
    }
}
