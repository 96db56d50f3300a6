using UnityEngine;

/// <summary>
/// The quit popup. While isOnQuit is set the game is leaving, and User skips its focus save.
/// </summary>
public class UiQuit : MonoBehaviour
{
    public static UiQuit ins;
    public bool isOnQuit;

    private void Awake()
    {
        ins = this;
    }
}
