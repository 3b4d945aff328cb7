/*
 * Shows the player's weapon sprite, ammo count and a reload bar that sits on the player object.
 * Start caches the child "Ammo" text, the object tagged "Player" and its "Reload Bar", so the
 * other methods depend on Start having run first. readyReloadBar makes the bar fully opaque.
 * Repeated updateReloadBar calls shrink its "Bar" child, and the call that ends the reload
 * restores the bar and hides it.
 */
using UnityEngine.UI;
using UnityEngine;

public class WeaponUI : MonoBehaviour
{
    private Text ammo;
    private GameObject reloadBar;
    private GameObject player;

    // Start is called before the first frame update

    void Start()
    {
        ammo = transform.Find("Ammo").GetComponent<Text>();
        player = GameObject.FindGameObjectWithTag("Player");
        reloadBar = player.transform.Find("Reload Bar").gameObject;
        updateAmmo(player.GetComponent<Shooting>().maxAmmo);
    }
    public void updateSprite(Sprite sp){
        Image image = transform.Find("Weapon").GetComponent<Image>();
        image.sprite = sp;
        // Fits the longest sprite side to 48 units while keeping the aspect ratio, e.g. a 96x32
        // sprite gives scale 0.5 and a 48x16 image.
        float scale = 48f / Mathf.Max(sp.rect.width, sp.rect.height);
        RectTransform rectSize = image.GetComponent<RectTransform>();
        rectSize.sizeDelta = new Vector2(sp.rect.width, sp.rect.height) * scale;
    }
    public void readyReloadBar(){

        SpriteRenderer srBar = reloadBar.GetComponent<SpriteRenderer>();

        Color barColor = srBar.color;
        // GetComponentsInChildren also returns the bar's own renderer, so every renderer in the
        // bar, the bar's own included, ends up fully opaque.
        foreach(SpriteRenderer sr in reloadBar.GetComponentsInChildren(typeof(SpriteRenderer))){
            Color innerColor = sr.color;
            innerColor.a = 1f;
            sr.color = innerColor;

        }
        barColor.a = 1f;
        srBar.color = barColor;
        

        
        

    }
    public void updateReloadBar(float amount, bool isEnded){


        SpriteRenderer srBar = reloadBar.transform.Find("Bar").GetComponent<SpriteRenderer>();
        

        if(isEnded){
            
            


            // Restores full width and the starting position so the next reload begins from a full
            // bar.
            srBar.transform.localScale = new Vector3(1f,1f,1f);
            srBar.transform.localPosition = new Vector3(0f,0f, 2f);
            reloadBar.SetActive(false);
        }else{
            reloadBar.SetActive(true);
            // Each call shrinks the width by amount and shifts the bar left by half of it, e.g.
            // 0.1 gives scale 0.9 and a 0.05 shift; for a centred bar one unit wide, this keeps
            // the left end in place.
            srBar.transform.localScale -= new Vector3(1f * amount, 0f, 0f);
            srBar.transform.localPosition -= new Vector3(0.5f * amount, 0f, 0f);
        }
    }
    public void updateAmmo(int newAmmo){
        // Shows only the current count followed by a fixed suffix.
        ammo.text = $"{newAmmo}/..";
    }
}
