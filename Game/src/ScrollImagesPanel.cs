/*
 * Runs an image carousel in which only the selected image and its two wrap-around neighbours are
 * active, and each frame UpdatePositions places the neighbours one image width either side of it.
 * The mode drives Update: Static waits m_ScrollInterval seconds and then advances, Automatic eases
 * the selected image back to its rest spot, and Manual makes it follow a mouse drag. Mouse down
 * and up switch between Manual and Automatic, and every change of selection relights the matching
 * slot button.
 */
using UnityEngine;

public class ScrollImagesPanel : MonoBehaviour {

    private enum ScrollModes
    {
        Automatic,
        Manual,
        Static
    }

    private enum ScrollDir
    {
        Left,
        Static,
        Right
    }

    /// <summary>
    /// m_Direction records whether the drag has passed the threshold and in which way; m_CurrentDir
    /// records the way the mouse moved on the latest frame in which it moved.
    /// </summary>
    private ScrollModes m_Mode;
    private ScrollDir m_Direction;
    private ScrollDir m_CurrentDir;

    public float m_ScrollInterval = 4.0f;

    public Transform[] m_Images;
    public Transform[] m_SlotButtons;
    private FrameAssist[] m_ButtonsFrames;

    private int m_SelectedImageIdx;

    private Vector3 m_MainPosition;
    private Vector3 m_ImageOffset;
    private float m_TimeSinceLastScroll;

    private Vector3 m_MouseStartPosition;
    private Vector3 m_LastMousePosition;

    void Awake()
    {
        SelectedImageIdx = 0;

        m_MainPosition = m_Images[0].transform.position;
        // Neighbour spacing is the first image's world width, so every image is laid out as if it
        // were that wide.
        m_ImageOffset = new Vector3(m_Images[0].GetComponent<Renderer>().bounds.size.x, 0, 0);

        m_Mode = ScrollModes.Static;
        m_Direction = ScrollDir.Static;
        m_CurrentDir = ScrollDir.Static;

        HideImages();
        SelectedImage.transform.position = m_MainPosition;
        ShowUsedImages();

        m_ButtonsFrames = new FrameAssist[m_SlotButtons.Length];
        for(int i = 0; i < m_SlotButtons.Length; i++)
            m_ButtonsFrames[i] = m_SlotButtons[i].GetComponent<FrameAssist>();        
    }

	void Start () 
    {       
        UpdateButtons();
	}

    private int SelectedImageIdx
    {
        get { return m_SelectedImageIdx; }
        set 
        { 
            // C# % keeps the sign of the dividend, so negative values are wrapped by hand: with 4
            // images, -1 gives -1 and then 3, and 5 gives 1.
            int newValue = value % m_Images.Length;
            if (newValue < 0)
            {
                newValue = m_Images.Length + newValue;
            }
            m_SelectedImageIdx = newValue; 
        }
    }

    private Transform SelectedImage
    {
        get
        {
            return m_Images[m_SelectedImageIdx];
        }
    }

    private Transform NextImage
    {
        get
        {
            int auxIdx = m_SelectedImageIdx + 1;
            return m_Images[auxIdx % m_Images.Length];
        }
    }

    private Transform PrevImage
    {
        get
        {
            int auxIdx = m_SelectedImageIdx - 1;
            if (auxIdx < 0)
            {
                auxIdx = m_Images.Length - 1;
            }
            return m_Images[auxIdx];
        }
    }

    private Transform NextNextImage
    {
        get
        {
            int auxIdx = m_SelectedImageIdx + 2;
            return m_Images[auxIdx % m_Images.Length];
        }
    }

    private Transform PrevPrevImage
    {
        get
        {
            int auxIdx = m_SelectedImageIdx - 2;
            if (auxIdx < 1)
            {
                auxIdx = m_Images.Length - 2;
            }
            if (auxIdx < 0)
            {
                auxIdx = m_Images.Length - 1;
            }
            return m_Images[auxIdx % m_Images.Length];
        }
    }

    private void HideImages()
    {
        foreach (Transform image in m_Images)
        {
            image.gameObject.SetActive(false);
        }
    }

    private void ShowUsedImages()
    {
        SelectedImage.gameObject.SetActive(true);
        NextImage.gameObject.SetActive(true);
        PrevImage.gameObject.SetActive(true);
    }
		
    void Update()
    {
        if (m_Mode == ScrollModes.Manual)
        {
            Vector3 mousePos = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, 0);

            Vector3 difference = m_MouseStartPosition - mousePos;

            // The selected image sits at its rest spot shifted by the drag distance, so it follows
            // the pointer horizontally.
            SelectedImage.transform.position = m_MainPosition - difference;

            // A drag to the left of more than 10 world units marks Right, which OnMouseUp turns
            // into moving to the next image; a drag to the right of more than 10 marks Left.
            if (difference.x > 10)
            {
                m_Direction = ScrollDir.Right;
            }
            else if (difference.x < -10)
            {
                m_Direction = ScrollDir.Left;
            }
            else 
            {
                m_Direction = ScrollDir.Static;
            }


            Vector3 diffMouse = mousePos - m_LastMousePosition;

            if (diffMouse.x < 0)
            {
                m_CurrentDir = ScrollDir.Right;
            }
            else if (0 < diffMouse.x)
            {
                m_CurrentDir = ScrollDir.Left;
            }

           
            m_LastMousePosition = mousePos;
        }
        else if (m_Mode == ScrollModes.Automatic)
        {
            if (Vector3.Distance(SelectedImage.transform.position, m_MainPosition) < 0.5f)
            {
                SelectedImage.transform.position = m_MainPosition;
                m_Mode = ScrollModes.Static;
            }
            else
            {
                // The easing does not depend on frame rate: the factor is 1 - e^(-5·dt), about
                // 0.095 at dt = 0.02, so roughly a tenth of the remaining gap closes each frame
                // until the image is within 0.5 and snaps into place.
                SelectedImage.transform.position = Vector3.Lerp(SelectedImage.transform.position, m_MainPosition, 1 - Mathf.Exp(-10 * Time.deltaTime / 2));
            }
        }
        else if (m_Mode == ScrollModes.Static)
        {
            m_TimeSinceLastScroll += Time.deltaTime;
            if (m_TimeSinceLastScroll > m_ScrollInterval)
            {
                SelectNextImage();

                m_TimeSinceLastScroll = 0;
                m_Mode = ScrollModes.Automatic;
            }
        }

        UpdatePositions();
    }

    private void OnMouseDown()
    {
        // The image nearest the rest spot is picked first, so a grab during an ease takes hold of
        // whichever image is closest to the centre.
        SetClosestImage();

        m_MouseStartPosition = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, 0);
        Vector3 offset = SelectedImage.transform.position - m_MainPosition;
        // Shifting the start by the current displacement keeps the image from jumping: with the
        // image at rest + 2 and the pointer at 5, the start becomes 3, so the first Manual frame
        // gets difference -2 and leaves the image at rest + 2.
        m_MouseStartPosition = m_MouseStartPosition - offset;
        m_LastMousePosition = m_MouseStartPosition;
        m_Mode = ScrollModes.Manual;
        m_TimeSinceLastScroll = 0;
    }

    private void OnMouseUp()
    {
        // A side is chosen only if the drag passed the threshold and the last movement did not
        // reverse it; in every case the mode turns Automatic so the image eases back.
        if (m_Direction == ScrollDir.Left && m_CurrentDir != ScrollDir.Right)
        {
            SelectPrevImage();
        }
        else if (m_Direction == ScrollDir.Right && m_CurrentDir != ScrollDir.Left)
        {
            SelectNextImage();
        }
        
        m_Direction = ScrollDir.Static;
        m_CurrentDir = ScrollDir.Static;

        m_Mode = ScrollModes.Automatic;
    }

    private void SelectNextImage()
    {
        // After the step the old previous image would be two places behind, so it is hidden before
        // the new trio is shown; with three images it is the new next one and gets shown again.
        PrevImage.gameObject.SetActive(false);
    
        SelectedImageIdx++;

        ShowUsedImages();

        UpdateButtons();
    }

    private void SelectPrevImage()
    {
        NextImage.gameObject.SetActive(false);
        
        SelectedImageIdx--;

        ShowUsedImages();

        UpdateButtons();
    }   

    private void SetClosestImage()
    {
        float prevDistance = Vector3.Distance(PrevImage.transform.position, m_MainPosition);
        float selectedDistance = Vector3.Distance(SelectedImage.transform.position, m_MainPosition);
        float nextDistance = Vector3.Distance(NextImage.transform.position, m_MainPosition);

        // The current image stays only if it is strictly closest; otherwise prev wins when it is
        // nearer than the selected one, and every other case, ties included, goes to next.
        if (selectedDistance < prevDistance && selectedDistance < nextDistance)
        {
            return;
        }
        else if (prevDistance < selectedDistance)
        {
            SelectPrevImage();
        }
        else
        {
            SelectNextImage();
        }
    }

    private void UpdatePositions()
    {
        NextImage.transform.position = SelectedImage.transform.position + m_ImageOffset;
        PrevImage.transform.position = SelectedImage.transform.position - m_ImageOffset;

        if (m_Mode == ScrollModes.Automatic)
        {
            return;
        }

        // Outside Automatic, when a neighbour reaches or crosses the rest spot, a simulated
        // release and press reselect and rebase the drag, so a single long drag can move through
        // several images.
        if (PrevImage.transform.position.x >= m_MainPosition.x)
        {
            OnMouseUp();
            OnMouseDown();         
        }
        else if (NextImage.transform.position.x <= m_MainPosition.x)
        {           
            OnMouseUp();
            OnMouseDown();
        }
    }

    private void UpdateButtons()
    {        
        foreach (FrameAssist frameasist in m_ButtonsFrames)
        {
            frameasist.Frame = 0;
        }
        // m_SlotButtons needs at least as many entries as m_Images, because the selected index is
        // used on it directly.
        m_ButtonsFrames[m_SelectedImageIdx].Frame = 1;
    }
 
 }
