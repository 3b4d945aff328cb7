using UnityEngine;

public class TutorialController : PlayerController
{
    // Update is called once per frame
    private void Update()
    {
        // the upgrade screen opens only when the tutorial allows it
        if (Input.GetKeyDown(KeyCode.B) && !TutorialManager.TutInstance.canPlayerViewUpgrades())
        {
            return;
        }
        base.Update();
        if (!TutorialManager.TutInstance.isPlayerMobile())
        {
            movement = Vector2.zero;
            animator.SetFloat("speed", 0);
        }
    }

    private void FixedUpdate()
    {
        if (TutorialManager.TutInstance.isPlayerMobile() || TutorialManager.TutInstance.canPlayerLookWhileImmobile())
        {
            base.FixedUpdate();
        }
        else
        {
            player.velocity = Vector2.zero;
        }
    }
}
