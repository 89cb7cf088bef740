/*
 * Keeps a ticket count that refills by one each interval up to max, with the count and the last
 * refill time stored in player-preference fields. Start credits the intervals that passed while
 * the game was closed, and LateUpdate adds them while it runs. Spend and Give change the count,
 * and Spend also schedules a local notification for when the count will be full again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TicketManager : MonoBehaviour
{
    public int max;
    public int interval_in_seconds;
    public ScriptFieldPlayerPreferenceTransaction ticketCount;
    public ScriptFieldPlayerPreferenceDateTime LastTicketRequest;

    TimeSpan interval;

    void Start()
    {
        // interval_in_seconds must be above zero, as Start divides by it.
        interval = TimeSpan.FromSeconds(interval_in_seconds);

        if (ticketCount.f.val == max)
            return;

        TimeSpan ago = DateTime.Now - LastTicketRequest.f.val;

        var numTickets = (int)ago.TotalSeconds / interval_in_seconds;
        numTickets = Mathf.Max(0, numTickets);

        // Deal with any earned tickets
        ticketCount.f.val = Mathf.Min(ticketCount.f.val + numTickets, max);

        // With a 600 s interval and 1500 s elapsed, two tickets are credited and the refill time
        // is set 300 s back, keeping the partial interval.
        var remainder = (int)ago.TotalSeconds % interval_in_seconds;

        if (numTickets > 0)
            LastTicketRequest.f.val = DateTime.Now.AddSeconds(-remainder);
    }

    public int GetCount()
    {
        return ticketCount.f.val;
    }

    public bool IsAtMax()
    {
        return ticketCount.f.val == max;
    }

    public void Spend(int cost)
    {
        int oldValue = ticketCount.f.val;
        ticketCount.f.val = Mathf.Max(ticketCount.f.val - cost, 0);

        // If theyre going stale, then make sure the regen starts from now.
        if (oldValue == max)
            LastTicketRequest.f.val = DateTime.Now;

        SetNotif();
    }

    public void Give(int howMany)
    {
        ticketCount.f.val = Mathf.Min(ticketCount.f.val + howMany, max);
    }

    public string GetTime()
    {
        if (ticketCount.f.val == max)
            return TextManager.translate["res_max"];

        var ago = DateTime.Now - LastTicketRequest.f.val;
        var left = interval - ago;
        // Only minutes and seconds are shown, so an interval of an hour or more loses its hours.
        return String.Format("{0:D2}:{1:D2}", left.Minutes, left.Seconds);
    }

    void LateUpdate()
    {
        if (ticketCount.f.val == max)
            return;

        var ago = DateTime.Now - LastTicketRequest.f.val;
        var left = interval - ago;

        // Adds one ticket per pass, and the next interval counts from now, not from the elapsed
        // deadline.
        if (left <= TimeSpan.Zero)
        {
            ticketCount.f.val = Mathf.Min(ticketCount.f.val + 1, max);
            LastTicketRequest.f.val = DateTime.Now;
        }

    }

    void SetNotif()
    {
        // The reminder falls one interval per missing ticket after the last refill; with 600 s,
        // 3 missing give 30 minutes.
        var date = LastTicketRequest.f.val.AddSeconds(interval_in_seconds * (max - ticketCount.f.val));
        LocalNotif.I.addNotif(new NotifParams(date, TextManager.translate["res_notif_tickets"], "Notif/Tickets"));
    }
}
