using UnityEngine;

/// <summary>
/// A cutscene replay button whose preview image shows or hides along with its clickable state.
/// </summary>
public class CutsceneSelectionButton : GuiBehavior
{
  private Transform m_CutscenePreview;

  public override bool Clickable
  {
    get
    {
      return base.Clickable;
    }
    set
    {
      base.Clickable = value;
      // m_CutscenePreview is set in Awake, so Clickable must not be set before Awake runs.
      Utils.SetVisible(m_CutscenePreview.gameObject, value);
    }
  }

  public override void Awake()
  {
    base.Awake();

    m_CutscenePreview = transform.FindChild("preview");
  }

}
