using System.Collections;
using UnityEngine;
using UnityStandardAssets._2D;

public class PlayerDeathCheck : MonoBehaviour
{

    const float k_GroundedRadius = .1f; // Radius of the overlap circle to determine if grounded
    [SerializeField] private LayerMask m_blockLayerMask;
    public bool isAlive;
    private Animator m_anim;

    private Rigidbody2D rbody;
    private Transform m_DeathCheck; // Similar to groundchecks but for killboxes

    [SerializeField] float DeathHeight;

    void OnEnable() {
        Events.gameStarted += ActivatePlayer;
    }

    void OnDisable() {
        Events.gameStarted -= ActivatePlayer;
    }

    void ActivatePlayer() {
        isAlive = true;

        // A small initial push; once grounded, Move sets the full rolling speed.
        rbody.velocity = new Vector3(1, 0, 0);
        m_anim.SetTrigger("GameStart");
    }


    private void Awake()
    {
        rbody = GetComponent<Rigidbody2D>();
        m_anim = GetComponentInChildren<Animator>();
        m_DeathCheck = transform.Find("DeathCheck");
    }

    /// <summary>
    /// Checked every rendered frame rather than every physics step.
    /// </summary>
    private void Update() {
        CheckForDeath();
    }

    void OnCollisionEnter2D(Collision2D coll) {
        if (coll.gameObject.tag == Enums.Tags.KillZone)
        {
            Die();
        }
    }

    void OnCollisionExit2D(Collision2D coll)
    {
        if (coll.gameObject.tag == Enums.Tags.KillZone)
        {
            Die();
        }
    }

    void OnTriggerEnter2D(Collider2D coll) {

        if (coll.gameObject.tag == Enums.Tags.KillZone)
        {
            Die();
        }
    }
    void CheckForDeath() {
        if (!isAlive)
        {
            return;
        }

        if (transform.position.y < DeathHeight)
        {
            Die();
            return;

        }

        // The player dies if a circlecast to the deathcheck position hits anything on the block layers other than a hoop
        Collider2D[] colliders = Physics2D.OverlapCircleAll(m_DeathCheck.position, k_GroundedRadius, m_blockLayerMask);
        for (int i = 0; i < colliders.Length; i++)
        {

            // Hoops are on the block layers but bounce instead of killing; SendMessage reaches
            // HoopBounce on a component of this GameObject, once per frame the hoop overlaps.
            if (colliders[i].gameObject.tag == Enums.Tags.Hoop) {
                // How to make the player bounce when they hit the hoop.
                SendMessage("HoopBounce");

            }
            else if (colliders[i].gameObject != gameObject) {
                Die();
                return;
            }

        }
    }




    public void Die() {
        // Several checks can report death in the same frame; this guard runs the death sequence
        // and its sound once.
        if (!isAlive)
        {
            return;
        }
        AudioManager.instance.Play("PlayerDeath");
        isAlive = false;
        StartCoroutine(DeathAnimation());

    }

    IEnumerator DeathAnimation()
    {
        rbody.velocity = Vector3.zero;
        // Kinematic so physics no longer moves the ball during the death animation.
        rbody.isKinematic = true;
        var timeScale = Time.timeScale;
        Time.timeScale = 0;
        yield return null;
        Time.timeScale = timeScale;
        m_anim.SetTrigger("PlayerDeath");
        Events.OnPlayerDied();
        yield return WaitForRealSeconds(2);
    }

    public static IEnumerator WaitForRealSeconds(float time)
    {
        // The use of 'while' solely for the sake of using 'yield'
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
    }


}
