/*
 * Drives a boat that starts hidden and unspawned until spawnBoat is called, for example by
 * Boatshack. When piers exist it reserves its field and marks the field as holding a boat, and
 * reassignField keeps that mark in step as it moves. Other code assigns a user, swaps sprites to
 * the carrying set, steers it through a 16-frame direction index and starts or stops its wake
 * particles. A fast-run bonus event retunes the wake.
 */
using UnityEngine;

public class Boat : ObjectBase
{
    public Sprite[] m_BoatNormalSprites;
    public Sprite[] m_BoatCarrySprites;
    private ParticleSystem m_Wake;

    private bool m_bIsSpawned;
    private CreatureBase m_BoatUser;
    private int m_nBoatSpeed;

    protected override void Awake()
    {
        base.Awake();
        // Expects the wake particle system on the first child.
        m_Wake = transform.GetChild(0).gameObject.GetComponent<ParticleSystem>();
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        // Hidden until spawnBoat reactivates it. Start has already run by then, so this does not
        // repeat.
        gameObject.SetActive(false);
        m_bIsSpawned = false;
        m_BoatUser = null;
        m_nBoatSpeed = Singleton<BalanceManager>.Instance.GetCreatureById("boat").Speed;

        // With piers, the boat occupies its field from the start, even before spawning.
        if (GameWorld.Instance.PiersPresent)
        {
            ParentField.reserveForBoat(this,null);
            ParentField.setHasBoat(this);

        }

        Singleton<EventManager>.Instance.Bind(GameEvent.BonusFastRun, this, (object param) =>
            {
                OnBonusFastRun();
            });
    }
    /// <summary>
    /// An unspawned boat is treated as dead.
    /// </summary>
    public override bool isDead()
    {
        return !m_bIsSpawned;
    }
    /// <summary>
    /// Without piers creatures may pass through the boat's field.
    /// </summary>
    public override bool isRunThrough()
    {
        return !GameWorld.Instance.PiersPresent;
    }
    public bool isSpawned() { return m_bIsSpawned; }

    /// <summary>
    /// The boat becomes visible only when piers exist. Its field is made reachable unless the
    /// caller opts out, and the wake stays stopped until setMoving(true).
    /// </summary>
    public void spawnBoat(bool dontMakeReachable)
    {
        if (GameWorld.Instance.PiersPresent)
            gameObject.SetActive(true);
        m_bIsSpawned = true;

        if (!dontMakeReachable)
            ParentField.makeReachable(null);

        m_Wake.Stop();
    }

    /// <summary>
    /// Reassigning to the same field does nothing. The old field loses the object and its boat
    /// mark, and the new field, if any, gains them. A null field leaves the boat unassigned.
    /// </summary>
    public void reassignField(Field field)
    {
        if (ParentField == field)
            return;
        if (ParentField != null)
        {
            ParentField.RemoveObject(this);
            if (GameWorld.Instance.PiersPresent)
                ParentField.setHasBoat(null);
        }
        if (field != null)
        {
            field.AssignObject(this);
            if (GameWorld.Instance.PiersPresent)
                field.setHasBoat(this);
        }
        ParentField = field;
    }

    public void assignUser(CreatureBase creature)
    {
        m_BoatUser = creature;
    }

    public void userInBoat(CreatureBase creature)
    {
        // A null user or one not carrying gets the normal sprites.
        if (creature != null && creature.isCarrying())
        {
            m_FrameAssist.ReplaceFrames(m_BoatCarrySprites);
        }
        else
        {
            m_FrameAssist.ReplaceFrames(m_BoatNormalSprites);
        }
    }
    public bool isThisUserAssigned(CreatureBase creature)
    {
        if (!isUserAssigned())
            return false;
        return m_BoatUser == creature;
    }

    public bool isUserAssigned() { return m_BoatUser != null; }

    public int getBoatSpeed() { return m_nBoatSpeed; }

    /// <summary>
    /// Maps a movement direction to the opposite-facing frame: 2 gives 14, then 22, then 6. The
    /// wake turns to frame × -22.5 - 90 degrees in radians, so frame 6 gives -225 degrees.
    /// </summary>
    public void setDirection(int direction)
    {
        /*Sprite should look at the opposite direction of the movementdirection
         * So ++++++Rotate180+++++
         * hardcoded difference - the default sprite is opposite from 0deg representation*/
        direction = 16 - direction;
        direction = direction + 8;
        if (direction > 15)
            direction = direction - 16;
        m_FrameAssist.Frame = direction;
        m_Wake.startRotation = (Mathf.Deg2Rad * (direction * -22.5f - 90));
    }

    public void rotateForJobBy90Deg()
    {
        // Reads the already converted frame and passes it back through setDirection: frame 6
        // becomes 10 here and ends as frame 14.
        int current = m_FrameAssist.Frame;
        current = current + 4;// iterate by 4 - 90deg
        if (current > 16)
            current = current - 16;
        setDirection(current);
    }

    public void setMoving(bool moving)
    {
        if (moving)
        {
            m_Wake.Play();
        }
        else
        {
            m_Wake.Stop();
        }
    }
    /// <summary>
    /// Fast run halves the wake lifetime to 1 and doubles emission to 20; otherwise they return to
    /// 2 and 10.
    /// </summary>
    private void OnBonusFastRun()
    {
        if (BonusMenu.FastRun)
        {
            m_Wake.startLifetime = 1f;
            m_Wake.emissionRate = 20f;
        }
        else
        {
            m_Wake.emissionRate = 10f;
            m_Wake.startLifetime = 2f;
        }
    }

    /// <summary>
    /// The mouse handlers are empty, so the boat ignores pointer input.
    /// </summary>
    public override void OnSortedMouseEnter()
    {
    }

    public override void OnSortedMouseExit()
    {
    }
    public override void OnSortedMouseUp()
    {
    }

}
