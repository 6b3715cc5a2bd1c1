using UnityEngine;

public class ProgressBar : MonoBehaviour
{
    //rozmiar paska na obiekcie o skali 1,1,1 - jeżeli zmienia się friction bar, powinna zmienić się skala
    public int m_GoldenBarWidth;

    private Vector3 m_CreatureOffset = new Vector3(0, 30, 0);
    private Vector3 m_StandOffset = new Vector3(0, 40, 0);

    private GameObject m_GoldenBar;

    private SpriteRenderer m_SPRenderer;
    private SpriteRenderer m_SPRendererGoldenBar;

    private float m_Width;

    private bool m_LastAreProgressBarsOn;

    private bool m_isStand;

    void Awake()
    {
        foreach (Transform child in this.transform)
        {
            switch (child.name)
            {
                case "GoldenBar":
                    m_GoldenBar = child.gameObject;
                    break;
            }
        }

        m_SPRenderer = gameObject.GetComponent<SpriteRenderer>();
        // Requires a child named "GoldenBar"; without one m_GoldenBar is null here.
        m_SPRendererGoldenBar = m_GoldenBar.GetComponent<SpriteRenderer>();

        MaterialAlpha(0);

        //jeżeli nie ma ustalonej ręcznie wielkości paska -> bar będzie wielkości całego tła
        if (m_GoldenBarWidth == 0)
        {
            m_Width = m_SPRendererGoldenBar.bounds.size.x;
        } else
        {
            m_Width = m_GoldenBarWidth;
        }
        m_GoldenBar.transform.localScale = new Vector3(0, m_GoldenBar.transform.localScale.y, m_GoldenBar.transform.localScale.z); //inicjalizacja paska - pusty
        // The bar starts empty at the left edge, e.g. width 100 puts it 50 units left of centre;
        // SetTime slides it to centre while scaling x to 1, so it grows rightwards.
        m_GoldenBar.transform.position = new Vector3(-m_Width/2, 0, 0) + transform.position;
        m_isStand = false;
    }


    /// <summary>
    /// Przygotowanie progress bara do użycia - wybór miejsca, czas trwania oraz czy dla aktualnie scrollowanej rzeczy dopiero co włączony/ wyłączony paseczek ma być widoczny
    /// </summary>
    public void ActivateProgressBar(Vector3 position, float time, bool isStand = false, bool isMouseOnObject = true)
    {
        if (!isStand)
        {
            SetPosition(position + m_CreatureOffset);
        } else
        {
            SetPosition(position + m_StandOffset);
        }
        SetTime(time);
        m_isStand = isStand;

        m_LastAreProgressBarsOn = Singleton<SaveManager>.Instance.AreProgressBarsOn;

        //je żeli ustawienia muszą zmienić czytelność paska - wyczyszczenie tego co nowo utworzono
        if ((!isMouseOnObject) && (!m_LastAreProgressBarsOn))
        {
            //zrobione w ten sposób, żeby przy spamie myszą na checkboxie nie było glitchy, które przy zmianie miejsca (position) nie tworzą nowego paseczka
            //istotne pod kątem zmiany miejsca
            Utils.LeanFadeTo(gameObject, 0, 0);
        } else
        {
            Utils.LeanFadeTo(gameObject, 1, 0);
        }
    }

    public void Update()
    {
        // Only stands react to later changes of the setting; creature bars keep the visibility set
        // on activation.
        if (m_isStand && (m_LastAreProgressBarsOn != Singleton<SaveManager>.Instance.AreProgressBarsOn))
        {
            m_LastAreProgressBarsOn = !m_LastAreProgressBarsOn;

            if (m_LastAreProgressBarsOn)
            {
                Utils.LeanFadeTo(gameObject, 1, 0.1f);
            }
            else
            {
                Utils.LeanFadeTo(gameObject, 0, 0.1f);
            }
        }
    }


    public void SetPosition (Vector3 position)
    {
        transform.position = position; 
    }

    public void SetTime (float time)
    {
        // Cancelling first lets a repeated call restart the fill from the current state.
        LeanTween.cancel(m_GoldenBar); //stop "animacji"
        // Only the move tween carries the completion callback, so finishing the move destroys the
        // whole bar; the scale tween uses the same time.
        LeanTween.move(m_GoldenBar, transform.position, time).setEase(LeanTweenType.linear).setOnComplete(OnFinishMove);
        LeanTween.scale(m_GoldenBar, new Vector3(1, 1, 1), time);
    }

    /// <summary>
    /// Wyświetlenie progress bara, za nim już jest
    /// </summary>
    public void Show()
    {
        // With the setting on, the bar always stays visible, so hover does nothing.
        if (!Singleton<SaveManager>.Instance.AreProgressBarsOn)
        {
            Utils.LeanFadeTo(gameObject, 1, 0.1f);
        }
    }

    /// <summary>
    /// Schowanie progressBara
    /// </summary>
    public void Hide()
    {
        if (!Singleton<SaveManager>.Instance.AreProgressBarsOn)
        {
            Utils.LeanFadeTo(gameObject, 0, 0.1f);
        }
    }

    /// <summary>
    /// Zmiana alpha - z poziomu odtwarzania przejścia 
    /// </summary>
    public void MaterialAlpha(float alpha )
    {
        Color c = new Color(1, 1, 1, alpha);
        m_SPRenderer.color = c;
        m_SPRendererGoldenBar.color = c;
    }

    /// <summary>
    /// Animacja dojścia do końca - destroj i koniec
    /// </summary>
    public void OnFinishMove ()
    {
        LeanTween.cancel(m_GoldenBar);
        Destroy(gameObject);
    }

    public void OnDestroy ()
    {
        // Stops tweens that would otherwise keep targeting the destroyed bar.
        LeanTween.cancel(m_GoldenBar);
    }
}
