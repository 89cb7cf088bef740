/*
 * Each frame after updates, writes either the ticket refill countdown or the ticket count prefixed
 * with "x" into the Text on this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class TicketLabel : MonoBehaviour
{
    public TicketManager tickets;

    public bool timer;

    Text _t;
    Text t
    {
        get
        {
            if (_t == null)
                _t = GetComponent<Text>();
            return _t;
        }
    }

    void LateUpdate()
    {
        if (timer)
            t.text = tickets.GetTime();
        else
            t.text = "x" + tickets.GetCount();
    }
}
