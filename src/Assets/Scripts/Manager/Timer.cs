using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour
{
    public float time;
    Text text;

    // Start is called before the first frame update
    void Start()
    {
        text = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        time = LevelInfo.Instance.time;
        // time is split by 60 twice, so 125.5 displays as "02:05:30".
        int hours = (int) (time/60);
        int minutes = (int) (time - hours*60);
        int seconds = (int) ((time-hours*60-minutes)*60);
        text.text = hours.ToString("00")+":"+minutes.ToString("00")+":"+seconds.ToString("00");
    }
}
