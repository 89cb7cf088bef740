/*
 * Toggle for a pre-level bonus: count holds how many the player owns and valueToChange whether it
 * is armed. Selecting spends one and sets the flag, deselecting refunds it and clears the flag,
 * and each change goes to analytics. The state setter keeps images, label and outlines in step
 * with the three states.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BonusButton : MonoBehaviour,IPointerClickHandler {

	public ScriptFieldPlayerPreferenceBool valueToChange;
	public ScriptFieldPlayerPreferenceTransaction count;
	public Image btnNormal;
	public Image btnSelected;
	public Image icn;
	public Image check;
	public Text howMuch;
	
	public Text Desc;
	public string key;
	public string bName;
	
	public Sprite[] SpriteNormal;
	public Sprite[] Icons;
	public Color[] TextColors;
	public Outline[] Outlines;
	
	private Enums.ButtonState _state;
	private Enums.ButtonState state{get{
		return _state;
	}set{
		_state = value;
		// Index 0 of the sprite, icon and colour arrays is the locked look and index 1 the
		// available one; SELECTED leaves btnNormal's sprite alone because that image is hidden.
		switch(value){
		case Enums.ButtonState.LOCKED:
			btnNormal.enabled = true;
			btnSelected.enabled = false;
			check.enabled = false;
			howMuch.enabled = true;
			btnNormal.sprite = SpriteNormal[0];
			icn.sprite = Icons[0];
			howMuch.color = TextColors[0];
			foreach(Outline _o in Outlines){
				_o.enabled = true;
			}
		break;
		case Enums.ButtonState.AVAILABLE:
			btnNormal.enabled = true;
			btnSelected.enabled = false;
			check.enabled = false;
			howMuch.enabled = true;
			btnNormal.sprite = SpriteNormal[1];
			icn.sprite = Icons[1];
			howMuch.color = TextColors[1];
			foreach(Outline _o in Outlines){
				_o.enabled = false;
			}
		break;
		case Enums.ButtonState.SELECTED:
			btnNormal.enabled = false;
			btnSelected.enabled = true;
			check.enabled = true;
			howMuch.enabled = false;
			icn.sprite = Icons[1];
			foreach(Outline _o in Outlines){
				_o.enabled = false;
			}
		break;
		}
	}}
	
	private void OnEnable(){
		// Each enable clears the armed flag and shows LOCKED at zero or fewer, else AVAILABLE.
		if(count.f.val <= 0){
			state = Enums.ButtonState.LOCKED;
		}else{
			state = Enums.ButtonState.AVAILABLE;
		}
		
		howMuch.text = "x"+count.f.val;
		
		valueToChange.f.val = false;
	}
	
	public void OnPointerClick(PointerEventData eventData){
		
		// The description updates on any click, even when locked.
		Desc.text = TextManager.translate[key];
		
		if(state == Enums.ButtonState.LOCKED)
			return;
		
		if(state == Enums.ButtonState.AVAILABLE){
			Desc.transform.parent.gameObject.SetActive(true);
			
			state = Enums.ButtonState.SELECTED;
			valueToChange.f.val = true;
			// Selecting spends one unit now; deselecting gives it back.
			count.f.val--;
			
			SoundEventManager.I.Play(AudioCollection.I.sfx_menu_bonus);
			// Pack and level are reported one higher than Globals stores them, under mode
			// "Challenge".
			CommonAnalytics.TrackLauncherBonusOn(UIManager.I.launcherTrack,
				new CommonAnalytics.ModePackLevel("Challenge",Globals.I.current_pack+1,Globals.I.level+1),bName);
		}else if(state == Enums.ButtonState.SELECTED){
			Desc.transform.parent.gameObject.SetActive(false);
			
			state = Enums.ButtonState.AVAILABLE;
			valueToChange.f.val = false;
			count.f.val++;
			
			SoundEventManager.I.Play(AudioCollection.I.sfx_menu_back);
			CommonAnalytics.TrackLauncherBonusOff(UIManager.I.launcherTrack,
				new CommonAnalytics.ModePackLevel("Challenge",Globals.I.current_pack+1,Globals.I.level+1),bName);
		}
	}
}
