/*
 * Defers loading the saved game state until after Start, then skips any tutorial and destroys
 * itself.
 */
using UnityEngine;

public class GameStateInitializer : MonoBehaviour
{
    public void Start()
    {
        Invoke("Init", 0);
    }

    private void Init()
    {
        GameStateManager.Instance.LoadInternal();

        if (Tutorial.Instance != null)
        {
            Tutorial.Instance.Skip();
        }

        DestroyImmediate(gameObject);
    }

}
