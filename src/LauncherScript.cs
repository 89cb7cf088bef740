/*
 * When enabled, fills the level launch panel with the goal text for the level at Globals.level_id
 * and shows one icon per malus that level uses.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LauncherScript : MonoBehaviour {
	
	public Text labelGoal;
	public GameObject[] MalusList;
	public GameObject noMalus;

	void OnEnable()
	{
		LevelManager.Level level = LevelManager.I[Globals.level_id];
		// Placeholders differ by goal: Combo puts amount in %1s, ChainReaction puts amount2 in %1s
		// and amount in %2s, Trophy always shows 1; any other goal leaves the label as it was.
		switch (level.goal) {
		case Enums.eGoal.Combo:
			labelGoal.text = TextManager.translate[("res_goal1")].Replace("%1s", level.amount.ToString());
			break;
		case Enums.eGoal.ChainReaction:
			labelGoal.text = TextManager.translate[("res_goal2")].Replace("%1s", level.amount2.ToString()).Replace("%2s", level.amount.ToString());
			break;
		case Enums.eGoal.Trophy:
			labelGoal.text = TextManager.translate[("res_goal3")].Replace("%1s", "1");
			break;
		}
		
		// MalusList slots 0 to 6 must match this order of malus types; noMalus appears only when
		// the level has none.
		MalusList[0].SetActive(level.malus.Contains(Enums.eAvailableMalus.Square));
		MalusList[1].SetActive(level.malus.Contains(Enums.eAvailableMalus.ColorBomb));
		MalusList[2].SetActive(level.malus.Contains(Enums.eAvailableMalus.Speakers));
		MalusList[3].SetActive(level.malus.Contains(Enums.eAvailableMalus.Ice));
		MalusList[4].SetActive(level.malus.Contains(Enums.eAvailableMalus.Exploding));
		MalusList[5].SetActive(level.malus.Contains(Enums.eAvailableMalus.Intermediate));
		MalusList[6].SetActive(level.malus.Contains(Enums.eAvailableMalus.Inflating));
		noMalus.SetActive(level.malus.Count == 0);
	}
}
