using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One money label at the top of the screen.
/// </summary>
public class UiMoney : MonoBehaviour
{
    [SerializeField] private Text txt;

    public void UpdateUi(string str)
    {
        txt.text = str;
    }
}
