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
      // The selection menu sets this from its own Awake, which may run before this button's.
      if (m_CutscenePreview == null) m_CutscenePreview = transform.FindChild("preview");
      Utils.SetVisible(m_CutscenePreview.gameObject, value);
    }
  }

  public override void Awake()
  {
    base.Awake();

    m_CutscenePreview = transform.FindChild("preview");
  }

}
