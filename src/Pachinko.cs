/*
 * Runs one pachinko slot. Reset draws a bonus from a weighted pool and a random gauge sprite, and
 * empties the gauge. Each distinct object entering the trigger fills the gauge a little. AddBonus
 * pays the bonus into the Globals counters only once the slider has reached 1. The bonus setter
 * keeps the icon sprite and tint in step with the drawn value, and collided holds the objects
 * already counted since the last Reset.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Pachinko : MonoBehaviour
{

    public Enums.eBonus[] canGain;

    public Sprite[] sprites;
    public Sprite[] gaugeColor;

    public Image Icon;
    public Slider Touched;
    public Image Gaugefiller;

    List<GameObject> collided;

    float _fill = 0;

    float fill
    {
        get { return _fill; }
        set
        {
            _fill = value;
            Touched.value = _fill;
        }
    }

    Enums.eBonus _bonus;

    public Enums.eBonus bonus
    {
        get { return _bonus; }
        // sprites needs six entries, one per bonus in the switch. None hides the gauge filler and
        // keeps whatever tint the icon had before.
        set
        {
            _bonus = value;

            Icon.enabled = true;
            Gaugefiller.enabled = true;

            switch (_bonus)
            {
                case Enums.eBonus.MoreTime:
                    Icon.sprite = sprites[0];
                    Icon.color = new Color(1, 1, 1);
                    break;
                case Enums.eBonus.Afro:
                    Icon.sprite = sprites[1];
                    Icon.color = new Color(1, 1, 1);
                    break;
                case Enums.eBonus.ZapColor:
                    Icon.sprite = sprites[2];
                    Icon.color = new Color(1, 1, 1);
                    break;
                case Enums.eBonus.MostColorStays:
                    Icon.sprite = sprites[3];
                    Icon.color = new Color(1, 1, 1);
                    break;
                case Enums.eBonus.Ticket:
                    Icon.sprite = sprites[4];
                    Icon.color = new Color(154 / 255f, 135 / 255f, 216 / 255f);
                    break;
                case Enums.eBonus.None:
                    Icon.sprite = sprites[5];
                    Gaugefiller.enabled = false;
                    break;
            }

        }
    }

    /// <summary>
    /// 100 weighted entries make each count a percent chance: ZapColor 20, None 20, Ticket 15, Afro
    /// 15, MoreTime 20, MostColorStays 10.
    /// </summary>
    public void Reset()
    {
        List<Enums.eBonus> _poolBonus = new List<Enums.eBonus>();
        for (int a = 0; a < 20; a++)
        {
            _poolBonus.Add(Enums.eBonus.ZapColor);
        }

        for (int a = 0; a < 20; a++)
        {
            _poolBonus.Add(Enums.eBonus.None);
        }

        for (int a = 0; a < 15; a++)
        {
            _poolBonus.Add(Enums.eBonus.Ticket);
        }

        for (int a = 0; a < 15; a++)
        {
            _poolBonus.Add(Enums.eBonus.Afro);
        }

        for (int a = 0; a < 20; a++)
        {
            _poolBonus.Add(Enums.eBonus.MoreTime);
        }

        for (int a = 0; a < 10; a++)
        {
            _poolBonus.Add(Enums.eBonus.MostColorStays);
        }

        bonus = _poolBonus[Random.Range(0, _poolBonus.Count)];

        Gaugefiller.sprite = gaugeColor[Random.Range(0, gaugeColor.Length)];
        fill = 0;

        collided = new List<GameObject>();
    }

    /// <summary>
    /// Two slots count as equal when they share either the bonus or the gauge sprite, one match
    /// alone being enough. Any other type compares unequal.
    /// </summary>
    public override bool Equals(object o)
    {

        if (!o.GetType().Equals(typeof(Pachinko)))
        {
            return false;
        }
        Pachinko p = (Pachinko)o;



        if (p.bonus.Equals(bonus))
        {
            return true;
        }

        if (p.Gaugefiller.sprite == Gaugefiller.sprite)
        {
            return true;
        }

        return false;

    }

    void OnTriggerEnter2D(Collider2D col)
    {
        // The list is created here too, so collisions before the first Reset still count.
        if (collided == null)
        {
            collided = new List<GameObject>();
        }

        // Each object adds to the gauge at most once between Resets.
        if (col.gameObject != null && collided.Contains(col.gameObject))
            return;

        collided.Add(col.gameObject);

        if (col.gameObject.GetComponent<Bubble>())
        {
            col.gameObject.GetComponent<Bubble>().ResetCountdownToDie(0.5f);
        }

        // Each hit adds 0.025, so 40 distinct objects bring the value from 0 to 1, the level
        // AddBonus requires.
        fill += 0.025f;

        // A random clip from the pachinko set plays on each counted hit.
        SoundEventManager.I.PlayMulti(AudioCollection.I.sfx_pachinko[Random.Range(0, AudioCollection.I.sfx_pachinko.Length)]);
    }

    public void AddBonus()
    {
        // Reads the slider, not fill; None pays nothing, and Ticket gives 2, capped at max by Give.
        if (Touched.value >= 1)
        {
            switch (bonus)
            {
                case Enums.eBonus.Afro:
                    Globals.I.AfroCount.val++;
                    break;
                case Enums.eBonus.Ticket:
                    Globals.I.tickets.Give(2);
                    break;
                case Enums.eBonus.ZapColor:
                    Globals.I.ZapCount.val++;
                    break;
                case Enums.eBonus.MostColorStays:
                    Globals.I.MostColorCount.val++;
                    break;
                case Enums.eBonus.MoreTime:
                    Globals.I.MoreTimeCount.val++;
                    break;
            }
        }
    }
}
