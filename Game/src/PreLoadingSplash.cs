/*
 * In Awake, puts the localized splash sprite on this renderer and gives the child "loadingText"
 * the localized font, material and "loading" text. It skips all of this in the "splashScreen"
 * scene or when the device reports between 1 and 400 MB of memory.
 */
using UnityEngine;
using TMPro;

public class PreLoadingSplash : MonoBehaviour
{

    private void Awake()
    {
        // A reported memory size of 0 is not treated as low memory.
        if (Application.loadedLevelName == "splashScreen" || (SystemInfo.systemMemorySize <= 400 && SystemInfo.systemMemorySize != 0))
        {
            // Skip, because low memory
            return;
        }

        // Display Preloading Image
        string path = "/Img/EX_splash_local";
        LangManager lm = LangManager.Instance;
        path = lm.LocalizationFolder + path;
        GetComponent<SpriteRenderer>().sprite = (Sprite)Resources.Load(path, typeof(Sprite));

        // Translate Preloading text
        TextMeshPro t = transform.FindChild("loadingText").GetComponent<TextMeshPro>();
        t.font = LangManager.Instance.LocalTMProFont;
        t.fontSharedMaterial = LangManager.Instance.LocalTMProFont.material;    
        t.text = LangManager.Instance.GetText("loading");
    }
}
