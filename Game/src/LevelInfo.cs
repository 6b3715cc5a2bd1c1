/*
 * Fills a level-details panel with a chapter heading, the level title, best time and score or a
 * status line, and mole, chest and coin icons with completion ticks, then spreads the visible
 * icons across the panel. Text keys come from the level id, and completion state comes from the
 * saved profile entry for that id. SetLevelInfo(string) is a reduced mode that shows one
 * translated message in the subtitle label and clears the other labels. Show(LevelButton) ignores
 * null, fills the panel and then activates the GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelInfo : MonoBehaviour {

    [SerializeField] [Header("Labels")] private TMPro.TextMeshPro m_TextTitle = default;
    [SerializeField] private TMPro.TextMeshPro m_TextSubtitle = default;
    [SerializeField] private TMPro.TextMeshPro m_TextScore = default;
    [SerializeField] private TMPro.TextMeshPro m_TextInfo = default;

    [SerializeField] [Header("Icons")] private SpriteRenderer m_IconMole = default;
    [SerializeField] private SpriteRenderer m_IconMoleTick = default;

    [SerializeField] [Space] private SpriteRenderer m_IconChest = default;
    [SerializeField] private SpriteRenderer m_IconChestTick = default;
    [SerializeField] private Sprite m_IconChestSilverSprite = default;
    [SerializeField] private Sprite m_IconChestGoldSprite = default;

    [SerializeField] [Space] private SpriteRenderer m_IconCoin = default;
    [SerializeField] private SpriteRenderer m_IconCoinTick = default;

    /// <summary>
    /// Every subtitle write in this class goes through this property, so assigning a different
    /// label redirects all of them.
    /// </summary>
    public TMPro.TextMeshPro SubtitleText
    {
        get { return this.m_TextSubtitle; }
        set { this.m_TextSubtitle = value; }
    }

    private void Start() {
        Utils.LocalizeTMProFont(m_TextScore);
        Utils.LocalizeTMProFont(m_TextTitle);
        Utils.LocalizeTMProFont(m_TextSubtitle);
        Utils.LocalizeTMProFont(m_TextInfo);
    }

    public void ClearContent() {
        m_TextScore.text = string.Empty;
        m_TextTitle.text = string.Empty;
        SubtitleText.text = string.Empty;
        m_TextInfo.text = string.Empty;;
    }

    /// <summary>
    /// Leaves the icons as they were; only the four labels are changed.
    /// </summary>
    public void SetLevelInfo( string text ) {
        m_TextScore.text = string.Empty;
        m_TextTitle.text = string.Empty;
        m_TextInfo.text = string.Empty;
        
        SubtitleText.text = LangManager.Instance.GetText(text);
        Vector3 pos = SubtitleText.transform.position;
        SubtitleText.transform.position = new Vector3( pos.x, pos.y, pos.z );
         
    }

    public void Show( LevelButton selectedLevelButton ) {
        // On null the panel keeps whatever content and visibility it had.
        if ( selectedLevelButton == null ) {
            return;
        }

        SetLevelInfo(selectedLevelButton);
        SetActive(true);
    }

    public void Hide() {
        SetActive(false);
    }

    public void SetLevelInfo( LevelButton selectedLevelButton ) {
        SetLevelInfo( selectedLevelButton.LevelId, selectedLevelButton.LevelData );
    }

    /// <summary>
    /// Keys are built by suffix: a levelId of "L3" reads "L3_number" and "L3_title", and the bare
    /// "L3" is the profile lookup key.
    /// </summary>
    public void SetLevelInfo( string levelId, LevelManager.LevelData levelData ) {
        LangManager langM = LangManager.Instance;
        
        string labelChapter = langM.GetText( "levelMenuChapterTitle" );

        string labelLevelId = levelId;
        string labelLevelNumber = levelId + "_number";
        string labelLevelTitle = levelId + "_title";
        
        // Only the exact string "Special" selects the special chapter word; any other value, null
        // included, uses the normal one.
        if ( levelData.SpecialValue == "Special" ) {
            labelChapter = labelChapter.Replace( "[CHAPTER]", langM.GetText( "specialChapter" ) );
        }
        else {
            labelChapter = labelChapter.Replace( "[CHAPTER]", langM.GetText( "chapter" ) );
        }
        
        // [CHAPTER] is substituted before [NUMBER]; a template lacking either placeholder passes
        // through Replace unchanged.
        labelChapter = labelChapter.Replace( "[NUMBER]", langM.GetText( labelLevelNumber ) );
        m_TextTitle.text = labelChapter;
        SubtitleText.text = langM.GetText( labelLevelTitle );
        m_TextInfo.text = string.Empty;

        ProfileLevelData profileLevelData = SaveManager.Instance.ProfileData.GetLevelData( labelLevelId );

        if(profileLevelData.LevelCompleted)
        {
            // Both localized lines are joined with a newline before the [TIME] and [SCORE]
            // placeholders are filled, so each placeholder may appear in either line.
            string str = langM.GetText("levelBestTime") + "\n" + langM.GetText("levelBestScore");
            str = str.Replace("[TIME]", Utils.TimeToString(profileLevelData.BestCompletionTime));
            str = str.Replace("[SCORE]", profileLevelData.BestLevelScore.ToString());
            
            m_TextScore.text = str;
        }
        else
        {
            m_TextScore.text = langM.GetText("levelNotCompleted");
        }
        
        // Runs after the score branch on purpose: a locked special level discards the score text
        // and shows the locked message in the info label instead.
        if ((!profileLevelData.LevelUnlocked) && (levelData.SpecialValue == "Special"))
        {
            m_TextScore.text = string.Empty;
            m_TextInfo.text = langM.GetTextWithNewLines("bonusLevelLocked");
        }

        // The mole icon is always enabled, the chest only when Utils.ToBool of ChestType is true,
        // and the coin only when the level has coins.
        m_IconMole.enabled = true;
        m_IconChest.enabled = Utils.ToBool( levelData.ChestType );
        m_IconCoin.enabled = levelData.HasCoins;

        // Only Silver and Gold swap the sprite; any other chest type keeps the sprite from the
        // previous call.
        if ( levelData.ChestType == (int)LevelManager.CHEST_TYPE.Silver ) {
            m_IconChest.sprite = m_IconChestSilverSprite;
        }
        else if ( levelData.ChestType == (int)LevelManager.CHEST_TYPE.Gold ) {
            m_IconChest.sprite = m_IconChestGoldSprite;
        }

        // Each icon gets its tick and "_EffectAmount" set in both branches, so reusing the panel
        // for another level resets state left over from the last one.
        if ( profileLevelData.HasCompletedMole ) {
            m_IconMoleTick.enabled = true;
            m_IconMole.material.SetFloat( "_EffectAmount", 1 );
        }
        else {
            m_IconMoleTick.enabled = false;
            m_IconMole.material.SetFloat( "_EffectAmount", 0 );
        }

        if ( profileLevelData.HasCompletedChest ) {
            m_IconChestTick.enabled = true;
            m_IconChest.material.SetFloat( "_EffectAmount", 1 );
        }
        else {
            m_IconChestTick.enabled = false;
            m_IconChest.material.SetFloat( "_EffectAmount", 0 );
        }

        // The coin tick also needs the level to have coins, so a profile flag alone does not tick
        // a hidden coin icon.
        if ( profileLevelData.HasCompletedCoins && levelData.HasCoins ) {
            m_IconCoinTick.enabled = true;
            m_IconCoin.material.SetFloat( "_EffectAmount", 1 );
        }
        else {
            m_IconCoinTick.enabled = false;
            m_IconCoin.material.SetFloat( "_EffectAmount", 0 );
        }

        // Must follow the enabled assignments above, because layout depends on which icons are
        // enabled.
        PositionIcons();
    }

    /// <summary>
    /// Gathers the enabled icons in the fixed order mole, chest, coin and sets only their local x
    /// by count: 1 gives 0; 2 gives -40 and 40; 3 gives -70, 0 and 70. With mole and coin but no
    /// chest, the mole goes to -40 and the coin to 40. Y and z are kept, and a count of 0 changes
    /// nothing.
    /// </summary>
    private void PositionIcons() {
        List<SpriteRenderer> activeIcons = new List<SpriteRenderer>();

        if ( m_IconMole.enabled ) {
            activeIcons.Add( m_IconMole );
        }

        if ( m_IconChest.enabled ) {
            activeIcons.Add( m_IconChest );
        }

        if ( m_IconCoin.enabled ) {
            activeIcons.Add( m_IconCoin );
        }

        switch ( activeIcons.Count ) {
            case 1:
                activeIcons[ 0 ].transform.localPosition = new Vector3(
                        0f,
                        activeIcons[ 0 ].transform.localPosition.y,
                        activeIcons[ 0 ].transform.localPosition.z
                    );
                break;

            case 2:
                activeIcons[ 0 ].transform.localPosition = new Vector3(
                        -40f,
                        activeIcons[ 0 ].transform.localPosition.y,
                        activeIcons[ 0 ].transform.localPosition.z
                    );

                activeIcons[ 1 ].transform.localPosition = new Vector3(
                        40f,
                        activeIcons[ 1 ].transform.localPosition.y,
                        activeIcons[ 1 ].transform.localPosition.z
                    );
                break;

            case 3:
                activeIcons[ 0 ].transform.localPosition = new Vector3(
                        -70f,
                        activeIcons[ 0 ].transform.localPosition.y,
                        activeIcons[ 0 ].transform.localPosition.z
                    );

                activeIcons[ 1 ].transform.localPosition = new Vector3(
                        0f,
                        activeIcons[ 1 ].transform.localPosition.y,
                        activeIcons[ 1 ].transform.localPosition.z
                    );

                activeIcons[ 2 ].transform.localPosition = new Vector3(
                        70f,
                        activeIcons[ 2 ].transform.localPosition.y,
                        activeIcons[ 2 ].transform.localPosition.z
                    );
                break;

            default:
                break;
        }
    }

    private void SetActive( bool isTrue ) {
        gameObject.SetActive( isTrue );
    }

    public void SetSubtitleLabelPosition(Vector3 newPos)
    {
        // Unlike SetLevelInfo(string), which reads the world position, this sets the subtitle's
        // position relative to its parent.
        SubtitleText.transform.localPosition = newPos;
    }
}
