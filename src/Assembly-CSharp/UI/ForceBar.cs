/*
 * Draws the force bar from LevelInfo's current force and PlayerStats' maximum, redrawing only when
 * either changes. Once ult is enabled, it also shows a marker at the ult cost. flashRed blinks the
 * bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ForceBar : MonoBehaviour
{
    private GameObject fill;
    private GameObject bar;
    private GameObject ultInd;
    private float currForce;
    private float maxForce;
    private float barSize;
    // flash
    private Image fillImage;
    private Image barImage;
    private Color origColor;
    private Color barColor;
    private bool ultShowing;
    
    // Start is called before the first frame update
    void Start()
    {
        fill = transform.Find("Fill").gameObject;
        bar = transform.Find("Bar").gameObject;
        ultInd = transform.Find("Ult Cost Indicator").gameObject;
        fillImage = fill.GetComponent<Image>();
        barImage = bar.GetComponent<Image>();
        origColor = fillImage.color;
        barColor = barImage.color;
        barSize = GetComponent<RectTransform>().rect.width;
        currForce = LevelInfo.Instance.getForceBar();
        maxForce = PlayerStats.Instance.PlayerForce;
        updateBar(currForce / maxForce);
    }

    // Update is called once per frame
    void Update()
    {
        // Redraws only on change, comparing against the cached values.
        if (LevelInfo.Instance.getForceBar() != currForce || PlayerStats.Instance.PlayerForce != maxForce)
        {
            currForce = LevelInfo.Instance.getForceBar();
            maxForce = PlayerStats.Instance.PlayerForce;
            updateBar(currForce / maxForce);
        }

        if (ultShowing)
        {
            float ultCost = PlayerStats.Instance.UltCost / maxForce;
            // The marker is placed relative to the bar's centre. With a cost of 30, a maximum of
            // 100 and a width of 200, it sits at (0.3 - 0.5) * 200 = -40, which is 40 px left of
            // centre.
            ultInd.GetComponent<RectTransform>().anchoredPosition = new Vector2((ultCost - 0.5f) * barSize, 0);
        }

        else if (PlayerStats.Instance.UltEnabled)
        {
            // Once shown, the marker is never hidden again.
            ultShowing = true;
            ultInd.SetActive(true);
        }
    }

    void updateBar(float percentage)
    {
        barSize = GetComponent<RectTransform>().rect.width;
        // Pulls the fill's right edge in by the empty fraction of the width. At 75% of a 200 px
        // bar, the offset is -50.
        fill.GetComponent<RectTransform>().offsetMax = new Vector2(-barSize * (1 - percentage), fill.GetComponent<RectTransform>().offsetMax.y);
    }

    public void flashRed()
    {
        StartCoroutine(flash(0.35f));
    }

    /// <summary>
    /// Alternates the bar and fill between dark red and their original colours every 0.075 s for
    /// 0.35 s, then restores the originals.
    /// </summary>
    IEnumerator flash(float time)
    {
        float currTime = 0f;
        float interval = 0.075f;
        float nextInterval = 0f;
        bool flash = false;
        Color newColor = new Color(124 / 255f, 0 / 255f, 30 / 255f, 1);
        while (currTime < time)
        {
            currTime += Time.deltaTime;
            if (currTime > nextInterval)
            {
                nextInterval = currTime + interval;
                if (flash)
                {
                    barImage.color = barColor;
                    fillImage.color = origColor;
                }

                else
                {
                    barImage.color = newColor;
                    fillImage.color = newColor;
                }

                flash = !flash;
            }
            yield return null;
        }
        fillImage.color = origColor;
        barImage.color = barColor;
    }
}
