/*
 * A homing projectile aimed at one target. A StartGame method for Ice, Rocket or Plasma sets the
 * target, damage, type and starting speed, and plays a sound. Each unpaused frame, Update turns
 * the bullet toward the target and moves it forward. Touching the target applies damage, plus a
 * slow for Ice, and Explode then hides the bullet; for Rocket and Plasma it also places a pooled
 * explosion animation.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    [HideInInspector]
    public GameObject goTarget;
    [HideInInspector]
    public BulletType bulletType;
    public Pooler poolerExp;

    float fDamage;
    float fSlowPer;
    float fSlowSec;
    /// <summary>
    /// Each start method resets the speed, because a rocket's acceleration changes it during
    /// flight.
    /// </summary>
    float fSpeed = 8;

    private SpriteRenderer spriteRenderer;

    /// <summary>
    /// Only StartGameRocket sets this; Explode stops the sound and clears it, so a later non-rocket
    /// launch leaves nothing to stop.
    /// </summary>
    private AudioSource audioRocket;

    /// <summary>
    /// Seconds since launch, which limits the rocket's speed-up to its first 0.65 s; StartGame
    /// resets it because Explode only deactivates the object.
    /// </summary>
    float fFlyTime = 0;

    public enum BulletType
    {
        Ice,
        Rocket,
        Poison,
        Plasma
    };

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Re-enables the renderer that Explode turned off, for a bullet being launched again.
    /// </summary>
    void StartGame()
    {
        spriteRenderer.enabled = true;
        fFlyTime = 0;
    }

    public void StartGamePlasma(GameObject goTarget, float fDamage)
    {
        this.goTarget = goTarget;
        this.fDamage = fDamage;

        bulletType = BulletType.Plasma;
        fSpeed = 5;
        SoundMngr.PlayPlasma();

        StartGame();
    }

    public void StartGameIce(GameObject goTarget, float fSlowPer, float fSlowSec, float fDamage)
    {
        this.fDamage = fDamage;
        this.goTarget = goTarget;
        this.fSlowPer = fSlowPer;
        this.fSlowSec = fSlowSec;

        bulletType = BulletType.Ice;
        fSpeed = 8;
        SoundMngr.PlayIce();

        StartGame();
    }

    public void StartGameRocket(GameObject goTarget, float fDamage)
    {
        this.goTarget = goTarget;
        this.fDamage = fDamage;

        bulletType = BulletType.Rocket;
        fSpeed = 0.5f;

        audioRocket = SoundMngr.PlayRocket();

        StartGame();
    }

    void Update()
    {
        if (Level.ins.bPaused) return;

        // A destroyed or deactivated target makes the bullet explode where it is instead of flying
        // on.
        if (goTarget == null)
        {
            Explode();
            return;
        }
        if (!goTarget.activeSelf)
        {
            Explode();
            return;
        }

        Vector3 dir = goTarget.transform.position - transform.position;
        float fAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        // Atan2 returns -180..180 degrees; adding 360 maps, for example, -90 to 270, which is the
        // same rotation.
        if (fAngle < 0)
        {
            fAngle += 360;
        }
        transform.rotation = Quaternion.Euler(0, 0, fAngle);

        fFlyTime += Time.deltaTime;

        if (bulletType == BulletType.Rocket && fFlyTime < 0.65f)
        {
            // Speed grows by about 5x its value per second, so a rocket starting at 0.5 reaches
            // roughly 12 to 13 units per second at 0.65 s and then holds that speed.
            fSpeed += fSpeed * Time.deltaTime * 5; //로켓은 처음에 점점 빨라진다
        }

        float fDist = fSpeed * Time.deltaTime;
        // After the rotation above, transform.right points at the target, so the bullet moves
        // straight toward it by speed times frame time.
        transform.position += transform.right * fDist;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (goTarget == null) return;
        // Only the assigned target triggers a hit; any other collider is passed through.
        if (other.gameObject != goTarget) return;

        Enemy enemy = other.gameObject.GetComponent<Enemy>();
        if (bulletType == BulletType.Ice)
        {
            enemy.Slow(fSlowPer, fSlowSec);
            enemy.Damage(fDamage);
        }
        else if (bulletType == BulletType.Rocket || bulletType == BulletType.Plasma)
        {
            enemy.Damage(fDamage);
        }

        Explode();
    }

    void Explode()
    {
        if (audioRocket != null)
        {
            audioRocket.Stop();
            audioRocket = null;
        }

        spriteRenderer.enabled = false;
        gameObject.SetActive(false);

        // Only Rocket and Plasma leave an explosion; an Ice bullet just disappears.
        if (bulletType == BulletType.Rocket || bulletType == BulletType.Plasma)
        {
            GameObject goExp = poolerExp.GetGo();
            goExp.transform.position = transform.position;
            goExp.SetActive(true);
            SpriteAnim explode = goExp.GetComponent<SpriteAnim>();
            explode.StartGame(true);
        }

    }

}
