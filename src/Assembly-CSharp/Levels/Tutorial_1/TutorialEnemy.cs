/*
 * Stands still until turnedOn is set, then each physics step heads straight for targetPos; within
 * 0.1 units it stops and sets finishedMoving, which ends the movement for good.
 */
using UnityEngine;

public class TutorialEnemy : Enemy
{
    public bool turnedOn;
    public bool finishedMoving;
    [SerializeField] private Vector2 targetPos;

    protected override void setIndValues()
    {
        indSpeed = 1f;
        indHealth = 3;
    }

    // stands until turned on, then walks to its place
    private void FixedUpdate()
    {
        if (!turnedOn || finishedMoving || dying)
        {
            return;
        }
        Vector2 toTarget = targetPos - enemy.position;
        if (toTarget.magnitude < 0.1f)
        {
            enemy.velocity = Vector2.zero;
            finishedMoving = true;
            return;
        }
        // A target straight above gives an atan2 angle of 90 degrees, so the angle passed is 0.
        changeFaceDir(Mathf.Atan2(toTarget.y, toTarget.x) * Mathf.Rad2Deg - 90);
        enemy.velocity = toTarget.normalized * indSpeed * levelInfo.getEnemySpeed() * Time.deltaTime;
    }
}
