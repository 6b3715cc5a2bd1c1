/*
 * Pins this object to one of nine anchor points of an orthographic camera's view, in world units.
 * It can inset the object by its renderer's half-size so the whole object stays inside the view.
 * Set computes and applies the position and is called by the property setters and Awake. Update
 * calls Set again whenever the camera's aspect, orthographic size or viewport rect differ from the
 * values cached by the last Set. The component also runs in the editor, and Set does nothing while
 * IsActive is false.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[ExecuteInEditMode]
public class GuiResponsive : MonoBehaviour
{
    public enum GuiAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    private Camera mCamera;

    [SerializeField] private GuiAnchor mAnchor = GuiAnchor.MiddleCenter;

    [SerializeField] private Vector2 mOffset = new Vector2(0.0f, 0.0f);

    /// <summary>
    /// When true, the renderer's extents inset the position so the object's edge, not its centre,
    /// touches the view edge.
    /// </summary>
    [SerializeField] private bool mBounds = true;

    [SerializeField] private String mCameraTag = "MainCamera";

    private Rect m_LastRect;
    public bool IsActive { get; set; } = true;
    
    /// <summary>
    /// Cached at the end of Set so that Update can detect camera changes.
    /// </summary>
    private float mCurrentAspect;
    private float mOrthographicSize;

    public GuiAnchor Anchor
    {
        get { return mAnchor; }
        set
        {
            mAnchor = value;
            Set();
        }
    }

    public Vector2 Offset
    {
        get { return mOffset; }

        set
        {
            mOffset = value;
            Set();
        }
    }

    public bool Bounds
    {
        get { return mBounds; }

        set
        {
            mBounds = value;

            Set();
        }
    }

    public float HalfViewWidth
    {
        // The visible half-width of an orthographic camera is aspect times half-height. For
        // example, aspect 16/9 and size 5 give about 8.89.
        get { return Camera.aspect * Camera.orthographicSize; }
    }

    public float HalfViewHeight
    {
        get { return Camera.orthographicSize; }
    }

    public Camera Camera
    {
        get { return mCamera != null ? mCamera : Camera.main; }
    }

    public String CameraTag
    {
        get { return mCameraTag; }

        set
        {
            mCameraTag = value;

            // If nothing carries the tag, mCamera keeps its earlier value. Camera.main is used
            // only when that value is null.
            GameObject cameraObject = GameObject.FindWithTag(mCameraTag);

            if (cameraObject != null)
            {
                mCamera = cameraObject.GetComponent<Camera>();
            }

            if (mCamera == null)
            {
                mCamera = Camera.main;
            }

            Set();
        }
    }

    public void Awake()
    {
        // Assigning each field to its own property runs the setters, which resolve the camera and
        // then position the object.
        CameraTag = mCameraTag;
        Anchor = mAnchor;
    }

    private void Start()
    {
    }

    public void Update()
    {
        if (!IsActive)
            return;
        
        if (Camera.aspect != mCurrentAspect || Camera.orthographicSize != mOrthographicSize || Camera.rect != m_LastRect)
        {
            Set();
        }
    }

    public void WindowSizeChanged(int width, int height)
    {
        try
        {
            Set();
        }
        catch (Exception ex)
        {
            // Exceptions from Set are logged rather than passed to the caller.
            Debug.Log(ex);
        }
    }

    public void Set()
    {
        if (!IsActive)
            return;
        
        Camera camera = Camera;
        Vector2 pos = new Vector2();
        Vector2 cameraPosition = new Vector2(mOffset.x + camera.transform.position.x, mOffset.y + camera.transform.position.y);

        // This writes the serialized field, so without a renderer the inset stays off from then
        // on.
        if (GetComponent<Renderer>() == null)
        {
            mBounds = false;
        }

        Vector2 offset = new Vector2(mBounds ? GetComponent<Renderer>().bounds.extents.x : 0.0f,
            mBounds ? GetComponent<Renderer>().bounds.extents.y : 0.0f);

        float left = -HalfViewWidth;
        float right = HalfViewWidth;
        float top = HalfViewHeight;
        float bottom = -HalfViewHeight;

        switch (mAnchor)
        {
            case GuiAnchor.UpperLeft:
                // For example, with half-size 8.89 by 5, the camera at the origin, no offset and
                // extents of 1 by 0.5, the result is (-7.89, 4.5).
                pos = new Vector2(left + cameraPosition.x + offset.x, top + cameraPosition.y - offset.y);
                break;

            case GuiAnchor.UpperCenter:
                pos = new Vector2(cameraPosition.x, top + cameraPosition.y - offset.y);
                break;

            case GuiAnchor.UpperRight:
                pos = new Vector2(right + cameraPosition.x - offset.x, top + cameraPosition.y - offset.y);
                break;

            case GuiAnchor.MiddleLeft:
                pos = new Vector2(left + cameraPosition.x + offset.x, cameraPosition.y);
                break;

            case GuiAnchor.MiddleCenter:
                // Unlike the other anchors, the camera position is not added here, so the position
                // is the offset itself in world space.
                pos = mOffset;
                break;

            case GuiAnchor.MiddleRight:
                pos = new Vector2(right + cameraPosition.x - offset.x, cameraPosition.y);
                break;

            case GuiAnchor.LowerLeft:
                pos = new Vector2(left + cameraPosition.x + offset.x, bottom + cameraPosition.y + offset.y);
                break;

            case GuiAnchor.LowerCenter:
                pos = new Vector2(cameraPosition.x, bottom + cameraPosition.y + offset.y);
                break;

            case GuiAnchor.LowerRight:
                pos = new Vector2(right + cameraPosition.x - offset.x, bottom + cameraPosition.y + offset.y);
                break;
        }

        if (GetComponent<Renderer>() != null)
        {
            Vector3 size = GetComponent<Renderer>().bounds.size;
            pos.x = Utils.RoundPositionForBilinearFix (pos.x, size.x);
            pos.y = Utils.RoundPositionForBilinearFix (pos.y, size.y);
        }

        // Assigning a Vector2 sets z to 0.
        transform.position = pos;

        mCurrentAspect = camera.aspect;
        mOrthographicSize = camera.orthographicSize;
        m_LastRect = camera.rect;
    }
}
