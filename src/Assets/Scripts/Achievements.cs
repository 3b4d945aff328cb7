/*
 * Drives an upgrade menu where the player spends essence held in PlayerStats.Instance on health,
 * force and speed levels. Each option has Description, Level and Buy Button children, found by
 * name. The updateX methods rebuild those children from PlayerStats and decide whether each button
 * can be pressed, and updateUI refreshes all three options plus the essence total. Hover handlers
 * swap in a preview of the next level and set a flag, so a refresh made while the pointer is still
 * over an option keeps the preview. Start must run while the object is active, and it ends by
 * deactivating the menu object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Achievements : MenuNav
{
    /// <summary>
    /// Rich-text colour string placed inside &lt;color=...&gt; tags for next-level values shown in
    /// hover previews.
    /// </summary>
    [SerializeField] private string upgradeColor;
    /// <summary>
    /// Rich-text colour for values that can't be bought, such as a maxed or unaffordable cost.
    /// </summary>
    [SerializeField] private string greyColor;
    private GameObject healthOption;
    private GameObject forceOption;
    private GameObject speedOption;
    private GameObject ultPopup;
    private FadeScreen fadeScreen;

    /// <summary>
    /// Set by the hover handlers and cleared by the leave handlers; the update methods read these
    /// flags to choose between the preview and the plain view.
    /// </summary>
    private bool hoveringHealth;
    private bool hoveringForce;
    private bool hoveringSpeed;

// Start is called before the first frame update
void Start()
    {
        // The player is looked up by object name, so the scene must contain an object called
        // hero1.
        player = GameObject.Find("hero1");
        fadeScreen = GameObject.Find("FadeScreen").GetComponent<FadeScreen>();
        healthOption = transform.Find("Health Option").gameObject;
        forceOption = transform.Find("Force Option").gameObject;
        speedOption = transform.Find("Speed Option").gameObject;
        ultPopup = transform.Find("Ult Popup").gameObject;
        
        // The popup is shown only while the force option is hovered.
        ultPopup.SetActive(false);
        updateUI();

        // Deactivating at the end of Start means the object must begin active so the lookups above
        // run once; after this it stays hidden until something reactivates it.
        gameObject.SetActive(false);
    }

    public void onClickHealth()
    {
        // Only a true result plays the click and redraws. updateUI refreshes every option, because
        // spent essence can make the other buttons unaffordable.
        if (PlayerStats.Instance.IncreaseHealth())
        {
            buttonClick();
            updateUI();
        }
    }

    public void onClickSpeed()
    {
        if (PlayerStats.Instance.IncreaseSpeed())
        {
            buttonClick();
            updateUI();
        }
    }

    public void onClickForce()
    {
        if (PlayerStats.Instance.IncreaseForce())
        {
            buttonClick();
            updateUI();
        }
    }

    public void onHoverHealthUpgrade()
    {
        hoveringHealth = true;

        // The hover view shows the upgrade description and, unless the cost is -1, the next level
        // number in upgradeColor. For example, at HealthLevels 3 the label reads LVL 4 in that
        // colour.
        healthOption.transform.Find("Description").GetComponent<Text>().text = PlayerStats.Instance.getHealthUpgradeDesc(0, upgradeColor, greyColor);
        // A cost of -1 marks the option as maxed, so the current level is shown with no highlight.
        if (PlayerStats.Instance.HealthEssenceCost == -1)
        {
            healthOption.transform.Find("Level").GetComponent<Text>().text = "LVL " + PlayerStats.Instance.HealthLevels;
        }
        else
        {
            healthOption.transform.Find("Level").GetComponent<Text>().text = "LVL <color=" + upgradeColor + ">" + (PlayerStats.Instance.HealthLevels + 1) + "</color>";
        }

        // Only an interactable button grows, so maxed or unaffordable buttons give no size
        // feedback on hover.
        if (healthOption.transform.Find("Buy Button").GetComponent<Button>().interactable)
        {
            enlarge(healthOption.transform.Find("Buy Button"), 1.05f);
        }
    }

    public void onLeaveHealthUpgrade()
    {
        hoveringHealth = false;

        // Clearing the flag first makes updateHealth draw the plain description instead of calling
        // back into the hover view.
        updateHealth();
        shrink(healthOption.transform.Find("Buy Button"));
    }

    public void onHoverForceUpgrade()
    {
        hoveringForce = true;

        forceOption.transform.Find("Description").GetComponent<Text>().text = PlayerStats.Instance.getForceUpgradeDesc(0, upgradeColor, greyColor);
        if (PlayerStats.Instance.ForceEssenceCost == -1)
        {
            forceOption.transform.Find("Level").GetComponent<Text>().text = "LVL " + PlayerStats.Instance.ForceLevels;
        }
        else
        {
            forceOption.transform.Find("Level").GetComponent<Text>().text = "LVL <color=" + upgradeColor + ">" + (PlayerStats.Instance.ForceLevels + 1) + "</color>";
        }

        // The ult popup is tied to the force option alone.
        ultPopup.SetActive(true);

        if (forceOption.transform.Find("Buy Button").GetComponent<Button>().interactable)
        {
            enlarge(forceOption.transform.Find("Buy Button"), 1.05f);
        }
    }

    public void onLeaveForceUpgrade()
    {
        hoveringForce = false;

        updateForce();
        ultPopup.SetActive(false);
        shrink(forceOption.transform.Find("Buy Button"));
    }

    public void onHoverSpeedUpgrade()
    {
        hoveringSpeed = true;

        speedOption.transform.Find("Description").GetComponent<Text>().text = PlayerStats.Instance.getSpeedUpgradeDesc(0, upgradeColor, greyColor);
        if (PlayerStats.Instance.SpeedEssenceCost == -1)
        {
            speedOption.transform.Find("Level").GetComponent<Text>().text = "LVL " + PlayerStats.Instance.SpeedLevels;
        }
        else
        {
            speedOption.transform.Find("Level").GetComponent<Text>().text = "LVL <color=" + upgradeColor + ">" + (PlayerStats.Instance.SpeedLevels + 1) + "</color>";
        }

        if (speedOption.transform.Find("Buy Button").GetComponent<Button>().interactable)
        {
            enlarge(speedOption.transform.Find("Buy Button"), 1.05f);
        }
    }

    public void onLeaveSpeedUpgrade()
    {
        hoveringSpeed = false;

        updateSpeed();
        shrink(speedOption.transform.Find("Buy Button"));
    }

    private void updateHealth()
    {
        // While the option is hovered, the preview is redrawn instead, so a purchase made under
        // the pointer keeps showing the next level.
        if (hoveringHealth)
        {
            onHoverHealthUpgrade();
        }
        else
        {
            healthOption.transform.Find("Description").GetComponent<Text>().text = PlayerStats.Instance.getHealthDesc(0, greyColor);
            healthOption.transform.Find("Level").GetComponent<Text>().text = "LVL " + PlayerStats.Instance.HealthLevels;
        }

        Transform buyButton = healthOption.transform.Find("Buy Button");
        // Three states are checked in order: -1 means maxed, a cost above the player's essence
        // means unaffordable, and anything else is buyable. For example, a cost of 30 with 20
        // essence greys out 30 and disables the button, while 30 with 30 essence enables it, since
        // the test is strictly greater.
        if (PlayerStats.Instance.HealthEssenceCost == -1)
        {
            buyButton.Find("Cost").GetComponent<Text>().text = "<color=" + greyColor + ">MAX</color>";
            buyButton.Find("Icon").GetComponent<Text>().text = "<color=" + greyColor + ">+</color>";
            buyButton.GetComponent<Button>().interactable = false;
        }
        else if (PlayerStats.Instance.HealthEssenceCost > PlayerStats.Instance.PlayerEssence)
        {
            buyButton.Find("Cost").GetComponent<Text>().text = "<color=" + greyColor + ">" + PlayerStats.Instance.HealthEssenceCost + "</color>";
            buyButton.Find("Icon").GetComponent<Text>().text = "<color=" + greyColor + ">+</color>";
            buyButton.GetComponent<Button>().interactable = false;
        }
        else
        {
            buyButton.Find("Cost").GetComponent<Text>().text = PlayerStats.Instance.HealthEssenceCost + "";
            buyButton.Find("Icon").GetComponent<Text>().text = "+";
            buyButton.GetComponent<Button>().interactable = true;
        }
    }

    /// <summary>
    /// Same three-state logic as updateHealth, applied to the speed option.
    /// </summary>
    private void updateSpeed()
    {
        if (hoveringSpeed)
        {
            onHoverSpeedUpgrade();
        }
        else
        {
            speedOption.transform.Find("Description").GetComponent<Text>().text = PlayerStats.Instance.getSpeedDesc(0, greyColor);
            speedOption.transform.Find("Level").GetComponent<Text>().text = "LVL " + PlayerStats.Instance.SpeedLevels;
        }

        Transform buyButton = speedOption.transform.Find("Buy Button");
        if (PlayerStats.Instance.SpeedEssenceCost == -1)
        {
            buyButton.Find("Cost").GetComponent<Text>().text = "<color=" + greyColor + ">MAX</color>";
            buyButton.Find("Icon").GetComponent<Text>().text = "<color=" + greyColor + ">+</color>";
            buyButton.GetComponent<Button>().interactable = false;
        }
        else if (PlayerStats.Instance.SpeedEssenceCost > PlayerStats.Instance.PlayerEssence)
        {
            buyButton.Find("Cost").GetComponent<Text>().text = "<color=" + greyColor + ">" + PlayerStats.Instance.SpeedEssenceCost + "</color>";
            buyButton.Find("Icon").GetComponent<Text>().text = "<color=" + greyColor + ">+</color>";
            buyButton.GetComponent<Button>().interactable = false;
        }
        else
        {
            buyButton.Find("Cost").GetComponent<Text>().text = PlayerStats.Instance.SpeedEssenceCost + "";
            buyButton.Find("Icon").GetComponent<Text>().text = "+";
            buyButton.GetComponent<Button>().interactable = true;
        }
    }

    /// <summary>
    /// Same three-state logic as updateHealth, applied to the force option.
    /// </summary>
    private void updateForce()
    {
        if (hoveringForce)
        {
            onHoverForceUpgrade();
        }
        else
        {
            forceOption.transform.Find("Description").GetComponent<Text>().text = PlayerStats.Instance.getForceDesc(0, greyColor);
            forceOption.transform.Find("Level").GetComponent<Text>().text = "LVL " + PlayerStats.Instance.ForceLevels;
        }

        Transform buyButton = forceOption.transform.Find("Buy Button");
        if (PlayerStats.Instance.ForceEssenceCost == -1)
        {
            buyButton.Find("Cost").GetComponent<Text>().text = "<color=" + greyColor + ">MAX</color>";
            buyButton.Find("Icon").GetComponent<Text>().text = "<color=" + greyColor + ">+</color>";
            buyButton.GetComponent<Button>().interactable = false;
        }
        else if (PlayerStats.Instance.ForceEssenceCost > PlayerStats.Instance.PlayerEssence)
        {
            buyButton.Find("Cost").GetComponent<Text>().text = "<color=" + greyColor + ">" + PlayerStats.Instance.ForceEssenceCost + "</color>";
            buyButton.Find("Icon").GetComponent<Text>().text = "<color=" + greyColor + ">+</color>";
            buyButton.GetComponent<Button>().interactable = false;
        }
        else
        {
            buyButton.Find("Cost").GetComponent<Text>().text = PlayerStats.Instance.ForceEssenceCost + "";
            buyButton.Find("Icon").GetComponent<Text>().text = "+";
            buyButton.GetComponent<Button>().interactable = true;
        }
    }

    private void updateEssence()
    {
        transform.Find("Essence").GetComponent<Text>().text = "Essence: " + PlayerStats.Instance.PlayerEssence;
    }

    /// <summary>
    /// Refreshes force, speed and health in that order, then the essence label.
    /// </summary>
    public void updateUI()
    {
        updateForce();
        updateSpeed();
        updateHealth();
        updateEssence();
    }

    public void openUI()
    {
        // Redraws on opening so that values changed while the menu was closed are current.
        fadeScreen.fadeScreen(0.5f, 0.2f, "DEFAULT");
        updateUI();
    }

    public void closeUI()
    {
        fadeScreen.fadeScreen(0f, 0.4f, "DEFAULT");
        // Calling each leave handler clears the hover flags, hides the ult popup and restores
        // button sizes, so the menu reopens in its unhovered state.
        onLeaveForceUpgrade();
        onLeaveHealthUpgrade();
        onLeaveSpeedUpgrade();
    }

    private void enlarge(Transform target, float factor)
    {
        // Scale is relative to a base of 0.25, and the button shifts right by 50 per unit of
        // growth. With factor 1.05 the scale becomes 0.2625 and x becomes 25 + 2.5 = 27.5.
        target.GetComponent<RectTransform>().localScale = new Vector3(0.25f, 0.25f, 0.25f) * factor;
        target.GetComponent<RectTransform>().anchoredPosition = new Vector2(25 + 50 * (factor - 1), 0);
    }

    private void shrink(Transform target)
    {
        // Restores the base scale of 0.25 and the x position of 25 that enlarge grows from.
        target.GetComponent<RectTransform>().localScale = new Vector3(0.25f, 0.25f, 0.25f);
        target.GetComponent<RectTransform>().anchoredPosition = new Vector2(25, 0);
    }
}
