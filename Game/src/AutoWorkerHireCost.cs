/*
 * Turns a hire-price string into resource cost arrays when the component starts and returns them
 * to AutoShack through getHireValues. Costs are stored as negative numbers, one slot per resource
 * type, and time is kept in a separate special-resource array. A half-price bonus halves the
 * returned costs.
 */
using UnityEngine;
using System;

public class AutoWorkerHireCost : MonoBehaviour {

    public string m_HireCosts;
    public float m_HireTime = -1f;
    private string m_originalBalanceID;
    private int[] m_HireValues;
    private int[] m_HireSpecialValues;
    
    protected void Start() {
        m_HireValues = new int[5];
        m_HireSpecialValues = new int[6];

        m_HireTime *= 1000f;

        setHireValues();
    }

    private void setHireValues() 
    {
        // Expects alternating name and number tokens separated by single spaces, such as "Wood 10
        // Cash 5"; names match regardless of case, unknown names are skipped, and each number must
        // fit a 16-bit integer.
        string[] resourceArray = m_HireCosts.Split(new char[] { ' ' });
        m_HireValues = new int[5];
        m_HireSpecialValues = new int[5];

        for (int i = 0; i < 5; i++) {
            m_HireValues[i] = 0;
            m_HireSpecialValues[i] = 0;
        }

        for (int i = 0; i < resourceArray.Length; i += 2) {
            string resourceType = resourceArray[i];
            resourceType = resourceType.ToLower();
            int value = Convert.ToInt16(resourceArray[i + 1]);

            // Time goes to the special slots.
            if (resourceType == "wood") {
                // Stored as a deduction, so "Wood 10" puts -10 in the wood slot.
                m_HireValues[(int)ResourceType.Wood] = -value;

            } else if (resourceType == "seed") {
                m_HireValues[(int)ResourceType.Seed] = -value;

            } else if (resourceType == "tool") {
                m_HireValues[(int)ResourceType.Tool] = -value;

            } else if (resourceType == "rock") {
                m_HireValues[(int)ResourceType.Rock] = -value;

            } else if (resourceType == "cash") {
                m_HireValues[(int)ResourceType.Cash] = -value;

            } else if (resourceType == "time") {
                m_HireSpecialValues[(int)SpecialResourceType.Time] = -value;
            }
        }
    }
    
    public int[] getHireValues() {
        if(BonusMenu.HalfPrice) {
            int[] halfCost = (int[])m_HireValues.Clone();
            for(int i = 0; i < halfCost.Length; ++i)
            {
                // Halves a copy and floors toward more negative values, so odd costs round up: -5
                // becomes -3, and the stored array is left unchanged.
                halfCost[i] = halfCost[i] < 0 ? Mathf.FloorToInt(halfCost[i] / 2f) : halfCost[i];
            }
            return halfCost;
        }
        return m_HireValues;
    }
}
