using UnityEngine;
using UnityEngine.UI;

public class StatusBar : MonoBehaviour
{
    private Text text;

    // Start is called before the first frame update
    void Start()
    {
        text = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        // Rebuilt every frame from the current floor and essence.
        text.text = "Floor: " + LevelInfo.Instance.getFloor() + "\n\nEssence: " + PlayerStats.Instance.PlayerEssence;
    }
}
