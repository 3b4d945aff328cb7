using UnityEngine;
using Cinemachine;

public class ScreenShake : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it is null until this component has started.
    /// </summary>
    public static ScreenShake Instance {get; private set;}
    private CinemachineVirtualCamera vCamera;
    private float shakeTime;

    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
        shakeTime = 0;
        vCamera = GetComponent<CinemachineVirtualCamera>();
    }

    // Update is called once per frame
    void Update()
    {
        // Once shakeTime passes, the amplitude is zeroed every frame.
        if (Time.time > shakeTime)
        {
            shake(0f, 0f);
        }
    }

    // intensity -> amplitude
    // time -> length of shake in seconds
    public void shake(float intensity, float time = 0f)
    {
        CinemachineBasicMultiChannelPerlin multiChannel = vCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();

        // A weaker shake never lowers a stronger one. Any intensity below 0.01 always resets the
        // amplitude.
        if (multiChannel.m_AmplitudeGain < intensity || intensity < 0.01f)
        {
            multiChannel.m_AmplitudeGain = intensity;
        }

        // A time of 0 keeps the current end time.
        if (time != 0f)
        {
            shakeTime = Time.time + time;
        }
    }
} 
