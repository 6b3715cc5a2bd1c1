/*
 * Loads two child sprites, one with the map and one without, and swaps each for a localized sprite
 * of the same name when one exists. It then runs them through a fixed five-stage sequence. Each
 * HangarContinue call runs the stage for m_step and advances it: fade the map version in, snap it
 * fully visible, switch to the no-map version, fade both out, then deactivate both. The fading
 * stages return SHOWING_TIME so the caller can wait for the fade to finish.
 */
using UnityEngine;

public class A06Hangar : MonoBehaviour
{

  private GameObject m_hangarMap;
  private GameObject m_hangarNoMap;
  private float SHOWING_TIME = 0.5f;
  private int m_step;

  private void Awake()
  {
    foreach (Transform child in transform)
    {
      switch (child.name)
      {
        case "hangarMap":
          m_hangarMap = child.gameObject;
          break;

        case "hangarNoMap":
          m_hangarNoMap = child.gameObject;
          break;
      }
    }

    // Both children must have been found by name above, and their renderers must be
    // SpriteRenderers for this cast.
    SpriteRenderer[] sprites = {
      (SpriteRenderer)m_hangarMap.GetComponent<Renderer>(),
      (SpriteRenderer)m_hangarNoMap.GetComponent<Renderer>()
    };
    
    foreach(SpriteRenderer sr  in sprites)
    {
    
      // The path is the language folder plus the sprite's current name. If no localized asset
      // exists, Load returns null and the default sprite is kept.
      Sprite newSprite = Resources.Load<Sprite>(string.Format("{0}/levels/a06/{1}",LangManager.Instance.LocalFolder, sr.sprite.name));
      if (newSprite != null)
        sr.sprite = newSprite;
    
    }

    // Steps are 1-based, so the first HangarContinue call runs StartShowingHangar.
    m_step = 1;
  }

	// Use this for initialization
	void Start () 
  {
    // Both sprites start fully transparent, so nothing is visible until the first step.
    Utils.LeanFadeTo(m_hangarMap, 0f, 0f);
    Utils.LeanFadeTo(m_hangarNoMap, 0f, 0f);
	}

  public float StartShowingHangar()
  {
    m_hangarMap.GetComponent<Renderer>().enabled = true;
    m_hangarNoMap.GetComponent<Renderer>().enabled = true;

    m_hangarMap.SetActive(true);
    m_hangarNoMap.SetActive(true);

    // Only the map version is faded in. The no-map sprite stays at alpha 0 until HideMap.
    Utils.LeanFadeTo(m_hangarMap, 1f, SHOWING_TIME);

    return SHOWING_TIME;
  }

  public void ShowHangar()
  {
    m_hangarMap.GetComponent<Renderer>().enabled = true;
    m_hangarNoMap.GetComponent<Renderer>().enabled = true;

    m_hangarMap.SetActive(true);
    m_hangarNoMap.SetActive(true);

    // Cancels the fade from step 1 so it cannot keep running after the alpha is snapped to 1.
    LeanTween.cancel(m_hangarMap);
    Utils.LeanFadeTo(m_hangarMap, 1f, 0f);
  }

  public void HideMap()
  {
    LeanTween.cancel(m_hangarMap);
    // Turns the no-map sprite opaque and the map sprite transparent instantly, so the visible
    // image switches in one frame.
    Utils.LeanFadeTo(m_hangarNoMap, 1f, 0f);
    Utils.LeanFadeTo(m_hangarMap, 0f, 0f);
  }

  public float StartHidingHangar()
  {
    LeanTween.cancel(m_hangarMap);
    LeanTween.cancel(m_hangarNoMap);

    Utils.LeanFadeTo(m_hangarMap, 0f, SHOWING_TIME);
    Utils.LeanFadeTo(m_hangarNoMap, 0f, SHOWING_TIME);

    return SHOWING_TIME;
  }

  public void HideHangar()
  {
    m_hangarMap.SetActive(false);
    m_hangarNoMap.SetActive(false);

    LeanTween.cancel(m_hangarMap);
    LeanTween.cancel(m_hangarNoMap);

    Utils.LeanFadeTo(m_hangarMap, 0f, 0f);
    Utils.LeanFadeTo(m_hangarNoMap, 0f, 0f);
  }

  public void HangarContinue()
  {
    if (m_step == 1)
      StartShowingHangar();
    else if (m_step == 2)
      ShowHangar();
    else if (m_step == 3)
      HideMap();
    else if (m_step == 4)
      StartHidingHangar();
    else if (m_step == 5)
      HideHangar();
    // Incremented even after step 5, so later calls match no branch and do nothing.
    m_step++;
  }
}
