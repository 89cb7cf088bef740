/*
 * Shows tutorial pop-ups whose content is set per step in the inspector. ShowTutoLevel shows every
 * step whose lvl_id matches the given level. ShowTuto positions the popup, sets an optional image,
 * translated title and text, and placeholder values. It then may schedule an automatic close after
 * 3 seconds. For waitForNext steps, it hides the veil and unpauses the game after half a second.
 * CloseTuto and Unpause resume the game through the GameScript found in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoScript : MonoBehaviour
{
    [System.Serializable]
    public class TutoStep{
        public int             lvl_id;
        public Sprite          img;
        public string          key_t2;
        public string          key_2;
        public bool            withImage;
        public float           _y;
        public bool            withBTN;
        public string          replace;
        public string          replace2;

        public bool            autoclose;

        public bool            waitForNext;
    }

    public GameObject      PopUp;
    public RectTransform   popUpRect;
    public Text            title1;
    public Text            text1;
    public Text            title2;
    public Text            text2;
    public Image           image;
    public LayoutElement   layout_image;
    
    public GameObject      BTN;

    public GameObject      veil;

    public TutoStep[]      steps;

    public void ShowTutoLevel(int i){
        // When several steps share a level id, each is shown in turn on the same popup, so the
        // last one's content stays visible.
        for(int a = 0; a < steps.Length; a++){
            if(steps[a].lvl_id == i){
                ShowTuto(a);
            }
        }
    }


    public void ShowTuto(int s){
        PopUp         .SetActive(        true);
        // The game is paused for the tutorial on any level except 0; on level 0, only step index 3
        // pauses it.
        if (Globals.level_id != 0 || (Globals.level_id == 0 && s==3))
            GameScript.ShowingTuto();

        popUpRect.anchoredPosition = new Vector2(0,        steps[s]._y);

        image    .gameObject.SetActive(steps[s].withImage);

        if(image.gameObject.activeSelf){
            image.sprite           = steps[s].img;
            var width=image.rectTransform.sizeDelta.x;
            // Keeps the sprite's aspect ratio at the current width. Example: width 300 with a
            // 200x100 sprite gives 150. The result is capped by the sprite's width, then by 350
            // below.
            layout_image.preferredHeight = Mathf.Min(width*steps[s].img.rect.height / steps[s].img.rect.width, steps[s].img.rect.width);
            layout_image.preferredHeight = Mathf.Min(layout_image.preferredHeight, 350);
        }

        title2   .text         =  TextManager.translate[steps[ s].key_t2];
        text2    .text         =  TextManager.translate[steps[ s].key_2 ];

        BTN.SetActive(steps[s].withBTN);

        // "%1s" and "%2s" in the texts are replaced by the step's replace and replace2 strings.
        if(text1.text.Contains("%1s")){
            text1.text    =  text1.text.Replace("%1s", steps[s].replace );
        }

        if(text1.text.Contains("%2s")){
            text1.text    =  text1.text.Replace("%2s", steps[s].replace2);
        }

        if(text2.text.Contains("%1s")){
            text2.text    =  text2.text.Replace("%1s", steps[s].replace );
        }

        if(text2.text.Contains("%2s")){
            text2.text    =  text2.text.Replace("%2s", steps[s].replace2);
        }

        if(steps[s].autoclose){
            // Invoke finds the method by its name string, so renaming CloseTuto would silently
            // stop the automatic close.
            Invoke("CloseTuto", 3);
        }

        // The veil blocks input only for steps that do not wait for the player.
        veil.SetActive(!steps[s].waitForNext);
        if(steps[s].waitForNext){
            Invoke("Unpause", 0.5f);
        }
        
    }

    public void CloseTuto(){
        PopUp         .SetActive(        false);
        FindObjectOfType<GameScript>().Pause(  false);
        veil.           SetActive(        false);
    }

    public void Unpause(){
        FindObjectOfType<GameScript>().Pause(  false);
    }
}
