/*
 * Animates a balloon obstacle. Until its action finishes, the sprite bobs around its starting
 * height by sin(time × speed) × m_FloatStrength and sways by a fifth of that in degrees, with
 * per-balloon random speeds. On finish it drifts upward, sways 2.5 times wider and fades out over
 * one second. Update stops moving it once the alpha reaches zero.
 */
using System;
using UnityEngine;

public class BalloonObstacle : Obstacle {

    private SpriteRenderer m_SpriteRenderer;

	[SerializeField]
	private float m_FloatStrength = 4;
    private float m_PositionFloatSpeed;
    private float m_RotationFloatSpeed;

    private float m_OriginPositionY;
    private float m_FadeTime;

    private float m_FloatAwayDistance;
    private bool m_FloatAway;

    private Vector3 m_TransformVector;

	protected override void Start () {
	    base.Start();

        m_OriginPositionY = transform.position.y;
        m_PositionFloatSpeed = UnityEngine.Random.Range(1f, 2f);
        m_RotationFloatSpeed = UnityEngine.Random.Range(2f, 4f);
        
        m_FloatAway = false;
        m_FadeTime = 1;

        m_FloatAwayDistance = 100;

        m_SpriteRenderer = (SpriteRenderer)Renderer;

        m_TransformVector = transform.position;
	}
	
	protected override void Update () {
	    base.Update();

        // A fully faded balloon is left where it is.
        if (m_SpriteRenderer.color.a <= 0)
            return;

        if (!m_FloatAway)
        {
            m_TransformVector.y = m_OriginPositionY + (float)Math.Sin(Time.time * m_PositionFloatSpeed) * m_FloatStrength;
            m_SpriteRenderer.transform.position = m_TransformVector;
        }
        else
        {
            // The target is recomputed every frame as 100 units above the current position. Lerp
            // by deltaTime moves the sprite a fraction of that gap, about 1.6 units at 60 fps.
            m_TransformVector.y = (transform.position.y + m_FloatAwayDistance);
            m_SpriteRenderer.transform.position = Vector3.Lerp(transform.position, m_TransformVector, Time.deltaTime);
        }

        m_SpriteRenderer.transform.rotation = Quaternion.Euler(0,  0, ((float)Math.Sin(Time.time * m_RotationFloatSpeed) * m_FloatStrength) / 2.5f);
	}

    protected override void OnActionFinish()
    {
        base.OnActionFinish();

        m_FloatAway = true;
        m_FloatStrength *= 2.5f;

        Utils.LeanFadeTo(gameObject, 0, m_FadeTime);
    }
}
