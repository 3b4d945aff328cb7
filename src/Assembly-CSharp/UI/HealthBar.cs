/*
 * Shows health as heart icons, where each heart holds two health points. It destroys and rebuilds
 * every icon whenever current or maximum health changes. Above 20 maximum, it shows a single heart
 * with a count instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    LevelInfo levelInfo;
    int currHealth;
    int maxHealth;
    private bool spawnedLast;
    [SerializeField] public GameObject fullHeart;
    [SerializeField] public GameObject halfHeart;
    [SerializeField] public GameObject emptyHeart;
    public GameObject[] hearts;

    // Start is called before the first frame update
    void Start()
    {
        levelInfo = LevelInfo.Instance;
        currHealth = levelInfo.getPlayerHealth();
        maxHealth = PlayerStats.Instance.PlayerHealth;
        // Starting with an empty array means the first updateHealth has nothing to destroy.
        hearts = new GameObject[0];
        updateHealth();
    }

    // Update is called once per frame
    void Update()
    {
        if (currHealth != levelInfo.getPlayerHealth() || maxHealth != PlayerStats.Instance.PlayerHealth)
        {
            currHealth = levelInfo.getPlayerHealth();
            maxHealth = PlayerStats.Instance.PlayerHealth;
            updateHealth();
        }
    }

    void updateHealth()
    {
        foreach (GameObject item in hearts)
        {
            Destroy(item);
        }
        if (maxHealth > 20)
        {
            hearts = new GameObject[2];
            hearts[0] = Instantiate(fullHeart);
            hearts[0].transform.SetParent(this.transform);
            hearts[0].transform.localPosition = Vector3.zero;
            hearts[0].transform.localScale = new Vector3(1, 1, 1);
            hearts[0].GetComponent<RectTransform>().sizeDelta = new Vector2(48, 48);

            hearts[1] = new GameObject("NumHearts", typeof(Text));
            hearts[1].transform.SetParent(this.transform);
            hearts[1].transform.localPosition = Vector3.zero;
            hearts[1].transform.localScale = new Vector3(1, 1, 1);
            hearts[1].GetComponent<RectTransform>().anchoredPosition = new Vector2(68, 0);
            Text text = hearts[1].GetComponent<Text>();
            // The count is shown in hearts, so 23 health reads "x11.5".
            text.text = "x" + (currHealth/2f).ToString();
            text.fontSize = 18;
            text.fontStyle = FontStyle.Bold;
            text.alignment = TextAnchor.MiddleLeft;
            text.font = levelInfo.getFont();
        }

        else
        {
            // One slot per two points of maximum health; an odd maximum drops its last point.
            hearts = new GameObject[maxHealth / 2];
            spawnedLast = false;
            for (int i = 0; i < hearts.Length; i++)
            {
                // Slot i covers health 2i+1 and 2i+2, and is a half heart when health ends exactly
                // on its first point. With max 6 and health 3, the slots are full, half
                // (animated), then empty.
                if ((2 * (i + 1) - 1) == currHealth)
                {
                    hearts[i] = Instantiate(halfHeart);
                    spawnedLast = true;
                    hearts[i].GetComponent<Animator>().Play("halfDamage");
                }

                else if (2 * (i + 1) > currHealth)
                {
                    hearts[i] = Instantiate(emptyHeart);
                    // The first empty slot plays the damage animation only if no half heart came
                    // before it.
                    if (!spawnedLast)
                    {
                        spawnedLast = true;
                        hearts[i].GetComponent<Animator>().Play("halfDamage");
                    }
                }

                else
                {
                    hearts[i] = Instantiate(fullHeart);
                    // At full health, the last full heart plays the animation instead.
                    if (i == hearts.Length - 1)
                    {
                        hearts[i].GetComponent<Animator>().Play("halfDamage");
                        spawnedLast = true;
                    }

                }

                hearts[i].transform.SetParent(this.transform);
                hearts[i].transform.localPosition = Vector3.zero;
                hearts[i].transform.localScale = new Vector3(1, 1, 1);
                hearts[i].GetComponent<RectTransform>().sizeDelta = new Vector2(48, 48);
                // Hearts are 48 px wide but spaced 44 px apart.
                hearts[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(i * 44, 0);
            }
        }
    }
}
