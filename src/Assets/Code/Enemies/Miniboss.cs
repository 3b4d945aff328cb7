using UnityEngine;

public abstract class Miniboss : Boss
{
    //an Enemy's life: a dungeon room has no BossManager to wait for
    private void Start()
    {
        base.Start();
    }
    private void Update()
    {
        base.Update();
    }
    private void FixedUpdate()
    {
        base.FixedUpdate();
    }

    //once alerted it acts by its action states
    protected override void chaseAction(RaycastHit2D sight)
    {
        doBehaviour(sight);
    }
}
