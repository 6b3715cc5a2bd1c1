/*
 * Moves a raft through the numbered goals of its parent RaftSpawner, carrying one child resource
 * (tool, wood, rock, seed or coin). OnArrival opens the goal's gate, enables the resource and
 * schedules MoveToNextGoal after a random wait. A fake action by the player cancels that timer,
 * and finishing the action restarts it. When the spawner has no further goal, the raft fades out,
 * resets its path index and reports itself through RaftKilled. A smoothed frame time decides
 * whether the device counts as slow, which skips the wake particles and the fade tweens.
 */
using UnityEngine;

public class Raft : ObstacleCreature
{
    private Obstacle[] m_ResourceList;
    private SpriteRenderer[] m_SPRendererList;
    private SpriteRenderer m_SPRenderer;
    private CoinRaft m_Coin;
    private Obstacle m_CurrentGate;
    private Obstacle m_Resource;
    private string m_GeneratedResource;
    private string m_LastGenResource;
    private ParticleSystem m_Wake;
    /// <summary>
    /// Index of the next goal or gate to request from the spawner; it is advanced in OnArrival.
    /// </summary>
    private int m_CurrentPathId;

    private float m_RndSpeed;

    private RaftSpawner m_parentSpawner;
    private float m_DeltaTime;

    public bool HasCoin
    {
        get { return m_HasCoin; }
        set { m_HasCoin = value; }
    }

    private bool m_HasCoin;

    private int m_ResTypeCount;

	protected override void Awake ()
    {
        base.Awake ();
        m_FakeObstacle.FakeDead = false;
        m_CurrentPathId = 0;

        Offset = new Vector3(0.0f, 0.0f, 0.0f);

        // Slots 0 to 4 hold Tool, Wood, Rock, Seed and CoinRaft; SelectResource and ResourceIndex
        // use the same order.
        m_ResourceList = new Obstacle[5];
        m_SPRendererList = new SpriteRenderer[5];
        foreach(Transform child in gameObject.transform)
        {
            switch(child.name) 
            {
                case "Tool": m_ResourceList[0] = child.GetComponent<Obstacle>();
                    break;
                case "Wood": m_ResourceList[1] = child.GetComponent<Obstacle>();
                    break;
                case "Rock": m_ResourceList[2] = child.GetComponent<Obstacle>();
                    break;
                case "Seed": m_ResourceList[3] = child.GetComponent<Obstacle>();
                    break;
                case "Wake": m_Wake = child.GetComponent<ParticleSystem>();
                    break;
                case "CoinRaft": m_ResourceList[4] = child.GetComponent<CoinRaft>();
                                 m_Coin = child.GetComponent<CoinRaft>();
                    break;
            }
        }

        for (int i = 0; i < m_ResourceList.Length; i++)
        {
            // All five slots must have been filled by named children; a missing child leaves null
            // here and this line throws.
            m_SPRendererList[i] = m_ResourceList[i].GetComponent<SpriteRenderer>();
        }

        m_SPRenderer = gameObject.GetComponent<SpriteRenderer>();
        // The raft starts fully transparent with no tween.
        RaftFadeTo(true, false);

        // With a zero average, 1/0 gives infinity, so IsSlowDevice returns false until Update has
        // run.
        m_DeltaTime = 0.0f;        
	}
    
    public Obstacle GeneratedResource()
    {
        return m_Resource;
    }

    public void HideAllResources()
    {
        foreach(Obstacle r in m_ResourceList) {
            r.EnableForRaft(false);
            r.makeAlive();
        }

        m_Coin.HideCoin();
        m_Coin.GetComponent<CircleCollider2D>().enabled = false;
    }

    public void SelectResource(string name)
    {
        switch(name)
        {
            case "Tool":
                {
                    m_Resource = m_ResourceList[0];
                    break;
                }
            case "Wood":
                {
                    m_Resource = m_ResourceList[1];
                    break;
                }
            case "Rock":
                {
                    m_Resource = m_ResourceList[2];
                    break;
                }
            case "Seed":
                {
                    m_Resource = m_ResourceList[3];
                    break;
                }
            case "CoinRaft":
                {
                    m_Resource = m_ResourceList[4];
                    m_Coin.ShowCoin();
                    break;
                }
            default:
                Debug.LogError("Raft Error: Resource Not Found");
                break;
        }
        // An unknown name only logs an error, so m_Resource keeps its previous value and that
        // resource is the one marked dead.
        m_Resource.makeDead();
    }

    public void SetParentSpawner(RaftSpawner parent)
    {
        m_parentSpawner = parent;
    }

    public void MoveToNextGoal()
    {
        m_Resource.EnableForRaft(false);
        if(m_Resource.Chained)
        {
            Singleton<ChainManager>.Instance.RemoveFromChainList(m_Resource);
        }
        // A resource that is still alive delays closing the gate by 0.4 seconds; a dead resource
        // closes it immediately.
        if(m_CurrentGate != null)
        {
            if (!m_Resource.isDead())
            {
                Invoke("MakeCurrentGateDead", 0.4f);
            }
            else 
            {
                MakeCurrentGateDead();
            }
        }
        // The index was already advanced on arrival, so this fetches the goal after the one just
        // left. For example, arriving at goal 0 sets the index to 1, and leaving then requests
        // goal 1.
        Field nextGoal = m_parentSpawner.GetGoal(m_CurrentPathId);
        if(nextGoal != null)
        {
            Goto(nextGoal);
            if (!IsSlowDevice())
            {
                if (m_TargetField != null)
                {
                    m_Wake.startRotation = Mathf.Deg2Rad * (GetDirection() + 90f);
                }
                m_Wake.Play();
            }
            else 
            {
                m_Wake.Stop();
            }
            // The sail sound plays only when the goal being entered is the last one, the resource
            // is dead, and the sound is not already playing.
            if(m_parentSpawner.GetGoal(m_CurrentPathId + 1) == null && m_Resource.isDead() && !Singleton<AudioManager>.Instance.IsPlayingFX("g_raft_set_sail"))
            {
                Singleton<AudioManager>.Instance.PlayFX("g_raft_set_sail", 1f);
            }
        }
        else
        {
            RaftFadeTo(false, false);
            m_CurrentPathId = 0;
            // A null goal means the path is finished; the index is reset so the raft can be reused
            // from goal 0.
            m_parentSpawner.RaftKilled(this);
        }
    }

    public void MakeCurrentGateDead()
    {
        m_CurrentGate.makeDead();
    }

    public override void OnArrival(Field target)
    {
        base.OnArrival(target);
        m_Wake.Stop();
        // The gate is looked up with the index of this goal before it is incremented below.
        m_CurrentGate = m_parentSpawner.GetGate(m_CurrentPathId);
        if(m_CurrentGate != null)
        {
            m_CurrentGate.makeAlive();
        }
        if(!Singleton<AudioManager>.Instance.IsPlayingFX("g_raft_moor"))
        {
            Singleton<AudioManager>.Instance.PlayFX("g_raft_moor", 1f);
        }
        Vector2 time = m_parentSpawner.GetWaitTime(m_CurrentPathId);
        // A wait range of (2, 5), for example, gives a pause of between 2 and 5 seconds before
        // leaving.
        float waitTime = Random.Range(time.x, time.y);
        if(HasCoin)
        {
            m_Coin.GetComponent<CircleCollider2D>().enabled = true;
        }
        m_Resource.EnableForRaft(true);
        m_Resource.ParentField = target;
        m_Resource.ControllingCreature = GetComponent<Raft>();
        Invoke("MoveToNextGoal", waitTime);
        m_CurrentPathId++;
    }

    public override void OnFakeActionStarted()
    {
        // The raft holds at this goal while a worker acts on it.
        CancelInvoke("MoveToNextGoal");
        base.OnFakeActionStarted();
    }
    public override void OnFakeActionFinished()
    {
        // A delay of 0 makes the raft leave on the next invoke pass, and the resource is reset to
        // alive.
        Invoke("MoveToNextGoal", 0.0f);
        m_Resource.makeAlive();
        base.OnFakeActionFinished();
    }

    public override void OnFakeCreatureArrived(float workTime)
    {
        base.OnFakeCreatureArrived(workTime);
    }

    public void GenerateNewResource(string res)
    {
       // Split() with no arguments splits on whitespace, so "Wood Rock" gives two names and
       // Random.Range picks index 0 or 1, its upper bound being exclusive.
       string[] resList = res.Split();
       int count = resList.Length;
       HideAllResources();
       if(count > 1)
       {
           int rndId = Random.Range(0, count);
           string genResource = resList[rndId];           
           SelectResource(genResource);
       }
       else
       {
           SelectResource(resList[0]);
       }
       RaftFadeTo(false, true);
    }

    public void GenerateNewCoin(Vector3 coinProbabs)
    {
        // The three weights are turned into running totals. For example, (5, 3, 2) gives 5, 8 and
        // 10, so a roll of 0 to 4 picks Coin, 5 to 7 picks Coin2, and 8 to 9 picks Coin3. If all
        // weights are zero, the roll is 0 and Coin3 is picked.
        int first = (int)(coinProbabs.x);
        int sec = first + (int)(coinProbabs.y);
        int third = sec + (int)(coinProbabs.z);
        int rndId = Random.Range(0, third);
        string genCoin = string.Empty;
        if(rndId < first)
        {
            genCoin = "Coin";
        }
        else if(rndId < sec)
        {
            genCoin = "Coin2";
        }
        else if(rndId <= third)
        {
            genCoin = "Coin3";
        }       
        m_Coin.SetCoins(genCoin);

        // The coin is hidden here and shown again by SelectResource("CoinRaft").
        HideAllResources();
        SelectResource("CoinRaft");
        RaftFadeTo(false, true);
    }

    public void SetSpeed(int speed)
    {
        m_Speed = speed;
    }

    /// <summary>
    /// Left empty so the value set by SetSpeed is kept.
    /// </summary>
    protected override void UpdateSpeed()
    {
    }

    protected override void FixedUpdate() 
    {
        if (m_data != null)
        {
            // t is the fraction of the current segment covered so far. For example, a length of 2
            // with speed times modifier equal to 1 gives t = 0.5 after 1 second.
            float t = (Time.time - m_data.StartTime) * m_Speed * WORKER_SPEED_MOD / m_data.Length;

            if (t >= 1.0)
            {
                // The raft snaps exactly to the segment end before Step advances the path.
                transform.position = Vector3.Lerp(m_data.Begin, m_data.End, 1.0f);
                Step();
            }
            else
            {
                transform.position = Vector3.Lerp(m_data.Begin, m_data.End, t);
            }
            
        }

        // sfx
        if (m_Renderer == null)
        {
            m_Renderer = GetComponent<Renderer>();
        }

        if (m_Renderer != null && m_Renderer.enabled)
        {
            // Sound effects update only while the renderer is visible.
            _sfx.Update(transform);
        }
	}

    protected override void Step() 
    {
        base.Step();
        if (!IsSlowDevice())
        {
            if (m_TargetField != null)
            {
                m_Wake.startRotation = Mathf.Deg2Rad * (GetDirection() + 90f);
            }
            m_Wake.Play();
        }
        m_Wake.Stop();
    }

    public float GetDirection()
    {
        Vector2 vec = m_TargetField.transform.position;
        int n = 360;
        float stepSize = 360f / n;
        // Converts the angle from the target to the raft into whole degrees with stepSize 1. For
        // example, a target directly above gives atan2 = -90, so -90 - 90 - 0.5 = -180.5,
        // truncated to -180; then 180 + 180 = 360, and 360 % 360 = 0. C# % keeps the sign, so
        // negative results are possible.
        return (n/2 - (int)((Mathf.Atan2(transform.position.y - vec.y, transform.position.x - vec.x) * Mathf.Rad2Deg - 90 - stepSize / 2) / stepSize) ) % n;      
    }


    public void setDirection(int direction)
    {
        // Maps a 16-sector direction to the wake angle in steps of 22.5 degrees. For example,
        // direction 4 gives 12, then 20, then 4, so the rotation is -90 - 90 = -180 degrees,
        // converted to radians.
        direction = 16 - direction;
        direction += 8;

        if (direction > 15)
            direction -= 16;

        m_Wake.startRotation = Mathf.Deg2Rad * (direction * -22.5f - 90);
    }

    protected override void OnDestroy()
    {
        m_parentSpawner = null;
    }

    public void RaftFadeTo(bool instant, bool visible)
    {
        // Slow devices always take the instant path and skip tweens.
        if (IsSlowDevice())
        {
            instant = true;
        }
        float alpha = 1f;
        if (!visible)
        {
            alpha = 0f;
        }

        if (instant)
        {
            FadeInstant(alpha);
        }
        else
        {
            FadeWithLeanTween(1f, alpha);
        }
    }

    private void FadeWithLeanTween(float time, float alpha)
    {
        // Running tweens on the raft and on its resource are cancelled first, so a fade-in and a
        // fade-out never run at the same time.
        LeanTween.cancel(gameObject);
        Utils.LeanFadeTo(gameObject, alpha, time, false, true, LeanTweenType.linear);

        if (m_Resource != null)
        {
            LeanTween.cancel(m_Resource.gameObject);
            Utils.LeanFadeTo(m_Resource.gameObject, alpha, time, false, true, LeanTweenType.linear);
        }
    }

    private void FadeInstant(float alpha)
    {
        Color col = new Color(1f, 1f, 1f, alpha);
        m_SPRenderer.color = col;

        if (m_Resource != null)
        {
            // Only the current resource's renderer is recoloured; ResourceIndex returns 0 when no
            // slot matches.
            m_SPRendererList[ResourceIndex()].color = col;
        }
    }

    private int ResourceIndex()
    {
        for (int i = 0; i < m_ResourceList.Length; i++)
        {
            if (m_ResourceList[i] == m_Resource)
            {
                return i;
            }
        }

        return 0;
    }

    private bool IsSlowDevice()
    {
        float fps = 1f / m_DeltaTime;

        // Below 20 fps the device counts as slow; for example, an average frame time of 0.06
        // seconds gives about 16.7 fps.
        if (fps < 20f)
        {
            return true;
        }

        return false;
    }

    private void Update()
    {
        // Exponential moving average with weight 0.1. For example, an average of 0.016 and a frame
        // of 0.1 gives 0.016 + 0.0084 = 0.0244.
        m_DeltaTime += (Time.deltaTime - m_DeltaTime) * 0.1f;
    }
}
