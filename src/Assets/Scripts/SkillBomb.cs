/*
 * A bomb moves in three phases: it rises with the base projectile's motion, holds over the target
 * for dropDelay while the owner's target mark plays, then falls straight down. currentDropDelay is
 * -1 when no hold is running. Launch resets both flags so a pooled bomb starts over.
 */
using UnityEngine;

// Rises out of sight, waits while the owner's target marks close in, then falls on the bomb target.
public class SkillBomb : SkillProjectile
{
    public ParticleSystem core;
    public float dropHeight = 10f;
    public float dropDelay = 0.5f;

    private float currentDropDelay = -1f;
    private bool isDropping;

    public override void Launch(Vector3 direction, bool showMuzzle)
    {
        isDropping = false;
        currentDropDelay = -1f;
        base.Launch(direction, showMuzzle);
    }

    protected override void Update()
    {
        base.Update();

        // Fires once per launch, when the hold has not begun, nothing is falling, and the bomb is
        // moving and at least dropHeight above the target.
        if (!isDropping && currentDropDelay < 0 && moveSpeed > 0 && transform.position.y >= bombTarget.y + dropHeight)
        {
            // Out of sight above the target: hold still over it.
            transform.position = new Vector3(bombTarget.x, transform.position.y, transform.position.z);
            targetDirection = Vector3.zero;
            currentDropDelay = dropDelay;
            if (owner != null && owner.objBombTarget != null)
            {
                owner.objBombTarget.PlayAnimDropDelay(dropDelay);
            }
        }
        else if (currentDropDelay > 0)
        {
            currentDropDelay -= Time.deltaTime;
            if (currentDropDelay <= 0)
            {
                currentDropDelay = -1f;
                isDropping = true;
                targetDirection = Vector3.down;
            }
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Only a bomb disabled mid-hold or mid-fall has a target mark playing, so only then is the
        // mark stopped and hidden.
        if (isDropping || currentDropDelay > 0)
        {
            isDropping = false;
            currentDropDelay = -1f;
            if (owner != null && owner.objBombTarget != null)
            {
                owner.objBombTarget.StopAnimDelay();
                owner.objBombTarget.Hide();
            }
        }
    }
}
