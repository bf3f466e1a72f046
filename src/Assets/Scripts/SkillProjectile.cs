/*
 * A ranged attack box that moves each frame along targetDirection at moveSpeed. It is kept in
 * GameManager's projectile list from launch until it is disabled. Beam skills use CastRay, which
 * hits what lies along a box cast.
 */
using UnityEngine;

public class SkillProjectile : AttackBox
{
    public float moveSpeed;
    public float spread;
    public Vector3 bombTarget;
    public Vector3 targetDirection;
    public float rayLength = 20f;

    protected override void Awake()
    {
        isMelee = false;
        base.Awake();
    }

    /// <summary>
    /// Fires the projectile along direction, turned by a random angle within the spread (degrees).
    /// </summary>
    public virtual void Launch(Vector3 direction, bool showMuzzle)
    {
        if (spread > 0)
        {
            // Turns the direction around Z by a random angle; for example, spread 10 gives any
            // angle from -10 to 10 degrees.
            direction = Quaternion.Euler(0, 0, Random.Range(-spread, spread)) * direction;
        }
        targetDirection = direction.normalized;

        Attack(showMuzzle);

        // A pooled projectile that is launched again is already listed, so it is not added twice.
        if (!GameManager.instance.projectiles.Contains(this))
        {
            GameManager.instance.projectiles.Add(this);
        }
    }

    protected override void Update()
    {
        base.Update();

        transform.position += targetDirection * moveSpeed * Time.deltaTime;
    }

    /// <summary>
    /// A beam hits what lies along its direction, as high as the skill's ray at this charge.
    /// </summary>
    public override void CastRay()
    {
        // Example: rayHeight 2 at powerMult 1.5 casts a box 3 high; without skill data the box is
        // 1 high.
        float height = skillData != null ? skillData.rayHeight * powerMult : 1;
        RaycastHit2D[] hits = Physics2D.BoxCastAll(transform.position, new Vector2(0.1f, height), 0f, targetDirection, rayLength, -1);
        for (int i = 0; i < hits.Length; i++)
        {
            // Stops after the first hit for a hit-once attack, or once the object has been
            // switched off during processing.
            if ((isHitAlready && isOnlyHitOnce) || !gameObject.activeSelf)
            {
                break;
            }
            if (hits[i].collider != null && hits[i].collider != box)
            {
                ProcessCollision(hits[i].collider, hits[i].collider.bounds.center);
            }
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (GameManager.instance != null && GameManager.instance.projectiles != null)
        {
            GameManager.instance.projectiles.Remove(this);
        }
    }
}
