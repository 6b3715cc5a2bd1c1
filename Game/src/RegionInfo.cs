/*
 * Shows a region's localized name and its completed-versus-total level count, and is shown or
 * hidden by activating or deactivating its own GameObject.
 */
using UnityEngine;

public class RegionInfo : MonoBehaviour
{
    [SerializeField]
    private TMPro.TextMeshPro m_Title;

    [SerializeField]
    private TMPro.TextMeshPro m_LevelsInfoLabel;

    private LevelMenu m_LevelMenu;

    private void Awake()
    {
        Utils.LocalizeTMProFont(m_Title);
        Utils.LocalizeTMProFont(m_LevelsInfoLabel);

        m_LevelMenu = FindObjectOfType<LevelMenu>();
    }

    private void SetActive(bool isTrue)
    {
        gameObject.SetActive(isTrue);
    }

    public void Show(Region region)
    {
        // A null region leaves the panel's text and visibility unchanged.
        if (region == null)
        {
            return;
        }

        m_Title.text = Singleton<LangManager>.Instance.GetText(region.LangNameKey);

        string chaptersCompletedText = Singleton<LangManager>.Instance.GetText("chaptersCompleted");

        // Only the exact token "[X]/[Y]" is replaced, so with 3 of 10 levels done it becomes
        // "3/10".
        m_LevelsInfoLabel.text = chaptersCompletedText.Replace("[X]/[Y]", region.LevelCompleteCount + "/" + region.LevelsCount);

        SetActive(true);
    }

    public void Hide()
    {
        SetActive(false);
    }
}
