/*
 * Setting Target places this object at the target's position plus m_Offset, draws it one sorting
 * step behind the target's renderer, and loops a ping-pong scale between Min and Max over Time
 * seconds; setting null hides it and stops the tween.
 */
using UnityEngine;

public class LevelIndicator : MonoBehaviour
{
	public Vector3 m_Offset;
	public float Min;
	public float Max;
	public float Time;
    private bool Forward;

    public GameObject Target
    {
        set
        {
            gameObject.SetActive(value != null);
            
            if (value)
            {
                // Cancels any running tween so a new target doesn't stack a second scale loop.
                if (LeanTween.isTweening(gameObject))
                    LeanTween.cancel(gameObject);

                gameObject.layer = value.layer;
                GetComponent<Renderer>().sortingOrder = value.GetComponent<Renderer>().sortingOrder - 1;
                GetComponent<Renderer>().sortingLayerID = value.GetComponent<Renderer>().sortingLayerID;

                transform.position = value.transform.position + m_Offset;
                // Starts at Min so each loop grows from Min up to Max and back.
                transform.localScale = new Vector2(Min, Min);

                LeanTween.scale(gameObject, new Vector3(Max, Max), Time).setLoopPingPong();
            }
            else
            {
                LeanTween.cancel(gameObject);
            }
        }
    }
}
