/*
 * Shows a localized tooltip beside a GUI element by moving its own GameObject and turning it on
 * and off. Show(beh, text) puts it above or below the element according to which half of the
 * screen the element is in. It then pulls it in horizontally if its bounds run past the camera's
 * left or right edge, and finally calls Show(text). Start localizes the label font once.
 */
using UnityEngine;

public class ButtonsTooltip : MonoBehaviour {

    [SerializeField] [Header("Labels")] private TMPro.TextMeshPro m_TextTitle;

    public ButtonsTooltip() {
    }

    private void Start() {
        Utils.LocalizeTMProFont(m_TextTitle);
    }

    public void ClearContent() {
        m_TextTitle.text = string.Empty;
    }

    public void SetButtonInfo( string text ) {
        m_TextTitle.text = LangManager.Instance.GetText(text);
    }

    public void Show( string text ) {
        if ( string.IsNullOrEmpty( text ) ) {
            return;
        }

        SetButtonInfo(text);
        SetActive(true);
    }

    public void Show( GuiBehavior beh, string text ) {
        transform.position = beh.transform.position;

        float offset = 10f;
        // Sum of both half-heights minus 10, so the two sprites overlap by 10 units; for extents
        // of 20 and 30 the offset is 40.
        float hBorderY = beh.GetComponent<SpriteRenderer>().bounds.extents.y +
            GetComponent<SpriteRenderer>().bounds.extents.y - offset;
        float hBorderX = GetComponent<SpriteRenderer>().bounds.extents.x - 10f;

        // An element in the upper half gets the tooltip below it; otherwise it goes above.
        if ( Utils.IsInUpperScreenPosition( beh.transform ) ) {
            transform.position = beh.transform.position -
                new Vector3( 0, hBorderY, 0 );
        }
        else {
            transform.position = beh.transform.position +
                new Vector3( 0, hBorderY, 0 );
        }
        
        if ( Utils.IsHiddenLeft( transform, GetComponent<SpriteRenderer>().bounds ) ) {
            // Aspect times orthographicSize is the view's half-width, so the centre is set at the
            // left edge plus the tooltip's half-width minus 10.
            transform.position = new Vector3( -Camera.main.aspect * Camera.main.orthographicSize + hBorderX, transform.position.y, transform.position.z );
        }
        else if ( Utils.IsHiddenRight(transform, GetComponent<SpriteRenderer>().bounds ) ) {
            transform.position =  new Vector3( Camera.main.aspect * Camera.main.orthographicSize - hBorderX, transform.position.y, transform.position.z );
        }
        
        // The position has already changed, but Show(text) returns without activating when the
        // text is empty.
        Show(text);
    }

    private void SetActive( bool isTrue ) {
        gameObject.SetActive( isTrue );
    }

    public void Hide() {
        SetActive(false);
    }
}
