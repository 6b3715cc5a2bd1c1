/*
 * Shows a description tooltip beside a choice-menu button and sizes its frame to fit the text.
 * Awake caches the description text and the frame controller, then makes the tooltip fully
 * transparent. show fills in the text and refreshes its mesh so the bounds are current, sizes the
 * frame from those bounds, positions the tooltip and fades it in. hide fades it out.
 */
using UnityEngine;
using System.Linq;

public class ChoiceMenuButtonTooltip : MonoBehaviour {

	public float m_FadeTime;

	TMPro.TextMeshPro m_DescTextObj;

	GuiResizable m_GuiController;

	void Awake() {
		m_GuiController = transform.GetComponent<GuiResizable>();
		
		foreach(Transform t in transform) {
			t.GetComponent<Renderer>().enabled = true;

			switch(t.name) {
			case "Desc": m_DescTextObj = t.GetComponent<TMPro.TextMeshPro>(); break;
			}
		}
		
		// Starting at zero opacity means the first show fades in from invisible.
		Utils.SetOpacity(gameObject, 0f, true);
	}


	public void show(ChoiceMenuBtn button, string desc, Vector3 offset) {
        Utils.SetTextCustom(m_DescTextObj, desc, 200f);
        // Renderer bounds are read right after this, so the mesh must already reflect the new text
        // or the frame would match the previous description.
        ForceTMProLabelsMeshUpdate();
        float w = Mathf.Max(new float[]
        {
            m_DescTextObj.GetComponent<Renderer>().bounds.size.x
        });
        float h = m_DescTextObj.GetComponent<Renderer>().bounds.size.y;
        h -= 20f;   // Padding
        m_GuiController.PixelContentSize = new Vector2(w, h);
        Vector3 v = button.transform.position;
        float yOffset = 0;
        // The offset picks a side by truncating x: values like 0.7 become 0 and place the tooltip
        // above or below the button, moved by offset.y plus half the button's height. Otherwise it
        // goes left or right; for offset (-50, 0) and a button half-width of 40, x moves by -50 -
        // 140 = -190.
        if ((int)offset.x == 0)
        {
            yOffset = offset.y;
            v += new Vector3(offset.x, yOffset);
            transform.position = v + new Vector3(0, (Mathf.Sign(offset.y) * button.GetComponent<SpriteRenderer>().bounds.extents.y));
        }
        else
        {
            v += new Vector3(offset.x, yOffset);
            transform.position = v + new Vector3(Mathf.Sign(offset.x) * (100f + button.GetComponent<SpriteRenderer>().bounds.extents.x), 0);
        }
		
		showComponents(true);
    }
	
	public void hide() {
		showComponents(false);
	}
	
	void showComponents(bool isTrue) {
		foreach(Transform t in transform) {
			t.GetComponent<Renderer>().enabled = true;
		}

		if(isTrue) {
			Utils.LeanFadeTo(gameObject, 1f, m_FadeTime, true, true, LeanTweenType.linear);
		} else {
			Utils.LeanFadeTo(gameObject, 0f, m_FadeTime, true, true, LeanTweenType.linear);
		}
	}


    private void ForceTMProLabelsMeshUpdate()
    {
        m_DescTextObj.ForceMeshUpdate();
    }
}
