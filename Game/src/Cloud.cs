/*
 * Shows a cloud that fades out and removes itself when killed, and saves that state so clouds that
 * were killed, or are missing from a save, are destroyed on load.
 */
using UnityEngine;

public class Cloud : StateBehaviour
{
    protected void Start()
    {
        this.GetComponent<Renderer>().enabled = true;
        this.GetComponent<Collider2D>().enabled = true;
    }

    public void killCloud()
    {
        Utils.LeanFadeTo(gameObject, 0f, 2f, true, true, LeanTweenType.linear);
        this.GetComponent<Collider2D>().enabled = false;
        Invoke("DestroyCloud", 2);
    }
    private void DestroyCloud()
    {
        Destroy(gameObject);
    }

    public override string UniqueID
    {
        // Built from name and position, so two clouds with the same name at one spot share an id.
        get { return string.Format("{0}_{1}_{2}", name, transform.position.x, transform.position.y); }
    }

    public override void Save(StateContext ctx)
    {
        // killCloud disables the collider at once, so a cloud that is still fading saves as dead.
        ctx["dead"] = !GetComponent<Collider2D>().enabled;
        base.Save(ctx);
    }

    public override void Load(StateContext ctx)
    {
        if(System.Convert.ToBoolean(ctx["dead"]))
            DestroyCloud();
        base.Load(ctx);
    }

    public override void StateContextNotFound()
    {
        base.StateContextNotFound();
        DestroyCloud();
    }
}
