/*
 * Counts play time while active: each full 60 seconds adds one to PlayMinuteNum and posts
 * "UpdateDailyMission".
 */
using UnityEngine;

public class PlayTime : SingletonScript<PlayTime>
{
    private float time = 0;
    private void Update()
    {
        time += Time.deltaTime;
        if (time >= 60f)
        {
            // Subtracting keeps the leftover fraction for the next minute.
            time -= 60f;
            int minutes = Pref.GetInt("PlayMinuteNum") + 1;
            Pref.SetInt("PlayMinuteNum", minutes);
            EventManager.Instance.Post<string>("UpdateDailyMission");
        }
    }
}
