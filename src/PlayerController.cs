/*
 * Moves the player each physics step along a fixed diagonal by translating the transform, with a
 * jump set through Rigidbody2D velocity that is cut short when the jump input is released. The
 * player stays inert until Events.gameStarted calls ActivatePlayer. FixedUpdate then runs the
 * death check, ground check, gravity, movement and jump in that order, reading input from the
 * InputManager singleton. Grounded comes from a downward raycast or from a count of touching Block
 * colliders kept by the collision callbacks. Death runs once and raises Events.OnPlayerDied after
 * one frame of frozen time.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class PlayerController : MonoBehaviour
{
    [SerializeField] private Vector2 GravityVector = new Vector2(0.0f, -2.0f);
    [SerializeField] private Vector2 MoveDirection = new Vector2(1.0f, 0.33f);

    [SerializeField] private float MoveVelocity;
    [SerializeField] private float MinJumpVelocity;
    [SerializeField] private float MaxJumpVelocity;
    [SerializeField] private int MaxJumpDelay = 5;
    [SerializeField] private Transform GroundPosition;
    [SerializeField] private float MaxGroundDistance;
    [SerializeField] private Animator PlayerAnimator;

    [SerializeField] private float DeathHeight;

    private Vector2 gravityVelocity = Vector2.zero;
    private int currentBlockCollisions = 0;
    private bool isJumping = false;
    private bool isGrounded = true;
    private bool isAlive = false;
    /// <summary>
    /// Starting at int.MaxValue blocks any jump before the first ground contact; the increment
    /// stops at that cap to avoid overflow.
    /// </summary>
    private int framesSinceLastGrounded = int.MaxValue;
    /// <summary>
    /// The ground ray ignores layers 8 and 9 and can hit any other layer.
    /// </summary>
    private int layerMask = ~((1 << 8) | (1 << 9));

    private Rigidbody2D Rigidbody;

    void OnEnable() {
        Events.gameStarted += ActivatePlayer;
    }

    void OnDisable() {
        Events.gameStarted -= ActivatePlayer;
    }

    void ActivatePlayer() {
        isAlive = true;
        Move();
        PlayerAnimator.SetTrigger("GameStart");
    }

    void Awake()
    {
        PlayerAnimator = GetComponent<Animator>();
        Rigidbody = GetComponent<Rigidbody2D>();
    }

    void FixedUpdate()
    {
        if (!isAlive)
        {
            // Zeroing velocity each step keeps physics from moving a player that has not started
            // or has already died.
            Rigidbody.velocity = Vector2.zero;
            return;
        }

        CheckForDeath();
        CheckIfGrounded();
        CalculateGravity();
        Move();
        if (CanJump() && !isJumping && Singleton<InputManager>.Instance.JumpPressed)
        {
            Jump();
        }

        if (isJumping && !Singleton<InputManager>.Instance.JumpPressed)
        {
            StopVariableHeightJump();
        }
    }

    bool CanJump()
    {
        // Coyote time: with MaxJumpDelay 5, a jump is allowed on the ground (count 0) and for the
        // next four airborne steps (counts 1–4); at 5 the test fails.
        return framesSinceLastGrounded < MaxJumpDelay;
    }

    void CheckIfGrounded()
    {
        Debug.DrawRay(GroundPosition.position, Vector2.down * MaxGroundDistance, isGrounded ? Color.green : Color.red, 1f);
        if (Physics2D.Raycast(GroundPosition.position, Vector2.down, MaxGroundDistance, layerMask).transform != null
            || currentBlockCollisions > 0)
        {
            // isJumping clears on ground only after the button is released, so holding jump
            // through a landing won't re-jump; the player must release and press again.
            if (!Singleton<InputManager>.Instance.JumpPressed)
            {
                isJumping = false;
            }
            isGrounded = true;
            framesSinceLastGrounded = 0;
        }
        else
        {
            isGrounded = false;
            if (framesSinceLastGrounded < int.MaxValue)
            {
                framesSinceLastGrounded += 1;
            }
        }
    }

    void CalculateGravity()
    {
        if (isGrounded)
        {
            gravityVelocity = Vector2.zero;
            return;
        }

        gravityVelocity -= Time.fixedDeltaTime * GravityVector;
    }



    void Move()
    {
        transform.Translate(MoveDirection * MoveVelocity * Time.fixedDeltaTime);
    }

    void Jump()
    {
        isJumping = true;
        gravityVelocity = Vector2.zero;
        // Setting the vertical velocity outright replaces any falling speed, so every jump starts
        // at the same height of launch speed.
        Rigidbody.velocity = new Vector2(Rigidbody.velocity.x, MaxJumpVelocity);
    }

    void StopVariableHeightJump()
    {
        // Releasing early caps upward speed: with Max 10 and Min 4, a release while rising at 7
        // drops it to 4; speeds already at or below 4, including falling, are left alone.
        if (Rigidbody.velocity.y > MinJumpVelocity)
        {
            Rigidbody.velocity = new Vector2(Rigidbody.velocity.x, MinJumpVelocity);
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {

        if (coll.gameObject.tag == Enums.Tags.KillZone)
        {
            Die();
        }
        else if (coll.gameObject.tag == Enums.Tags.Block)
        {
            // Entry and exit must pair up; the player counts as grounded while this stays above
            // zero.
            currentBlockCollisions++;
        }
    }

    void OnCollisionExit2D(Collision2D coll)
    {
        if (coll.gameObject.tag == Enums.Tags.KillZone)
        {
            // Leaving a KillZone contact kills as well as entering it.
            Die();
        }
        else if (coll.gameObject.tag == Enums.Tags.Block)
        {
            currentBlockCollisions--;
        }
    }

    void OnTriggerEnter2D(Collider2D coll) {
        if (coll.gameObject.tag == Enums.Tags.KillZone)
        {
            Die();
        }
    }

    void CheckForDeath()
    {
        if (transform.position.y < DeathHeight)
        {
            Die();
        }
    }

    public void Die()
    {
        // Several checks can report death in one step; this guard runs the death sequence once.
        if (!isAlive)
        {
            return;
        }
        isAlive = false;
        StartCoroutine(DeathAnimation());
    }

    IEnumerator DeathAnimation()
    {
        var timeScale = Time.timeScale;
        // Freezes time for one frame as a hit pause, then restores the previous scale rather than
        // assuming 1.
        Time.timeScale = 0;
        yield return null;
        Time.timeScale = timeScale;
        PlayerAnimator.SetTrigger("PlayerDeath");
        Events.OnPlayerDied();
        // Real time is used because it keeps running even when Time.timeScale is 0.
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
