/*
 * Fills a character's name, description and health bar. The local player's values come from
 * User.ins, and every other character's come from the character itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiCharacterInfo : MonoBehaviour
{
    [SerializeField] private Text txt_name;
    [SerializeField] private Text txt_desc;
    [SerializeField] private Text txt_desc1;
    [SerializeField] private Image img_icon;
    [SerializeField] private Image img_hpBar;

    public void UpdateUI(Character character)
    {
        // For the local player, txt_desc shows Pow's i value and txt_desc1 shows its multi as a
        // percent, so 0.25 gives " [25%]". The bar is the character's current Hp over the user's
        // Hp c value, and it is skipped while the character has no stats.
        if (character.isLocal)
        {
            txt_name.text = User.ins.s.id;
            txt_desc.text = User.ins.stats[Stat.Type.Pow].i.ToString();
            txt_desc1.text = " [" + (User.ins.stats[Stat.Type.Pow].multi * 100f).ToString("0") + "%]";
            if (character.stats.Count > 0) img_hpBar.fillAmount = character.stats[Stat.Type.Hp].c / User.ins.stats[Stat.Type.Hp].c;
        }
        else
        {
            // Other characters get a localized full name, their icon and a bar of current over max
            // Hp; for example, c 30 and m 120 give 0.25.
            txt_name.text = JLang.ToStr(character.fullName);
            txt_desc.text = string.Empty;
            img_icon.sprite = character.icon;
            img_hpBar.fillAmount = character.stats[Stat.Type.Hp].c / character.stats[Stat.Type.Hp].m;
        }
    }
}
