/*
 * Fills a Text when enabled, showing either the furthest unlocked pack and level with how much of
 * that pack is finished, or the level being played.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelProgression : MonoBehaviour
{
    public bool GetProg;

    void OnEnable()
    {
        if (GetProg)
            GetProgression();
        else
            GetCurrentLevel();
    }

    void GetProgression()
    {
        string txt = string.Empty;

        // With lastUnlocked 47 the result is pack 2, level 7, shown as "3-8", and on the last pack
        // the level is pinned to 19. Each finished level adds 5%, so 7 finished levels show 35%.
        int p_id = Mathf.Min(Globals.I.lastUnlocked.val / 20, Globals.I.maxPack - 1);

        int l_id = (p_id == Globals.I.maxPack - 1) ? 19 : Globals.I.lastUnlocked.val % 20;
        int count = 0;
        for (int l = 0; l < 20; l++)
        {
            if (Globals.I.finished_level[l + p_id * 20])
                count++;
        }

        txt += (p_id + 1) + "-" + (l_id + 1) + " (" + Mathf.CeilToInt(count * 100 / 20f) + "%)";
        GetComponent<Text>().text = txt;
    }

    void GetCurrentLevel()
    {
        if (Globals.I.mode == Enums.eGameMode.Arcade)
        {
            GetComponent<Text>().text = TextManager.translate["res_arcade"];
            return;
        }

        string txt = string.Empty;

        int p_id = Globals.I.current_pack;

        txt += TextManager.translate["res_level"];
        string str = (p_id + 1) + "-" + (Globals.I.level + 1);
        txt = txt.Replace("%1s", str);
        GetComponent<Text>().text = txt;
    }
}
