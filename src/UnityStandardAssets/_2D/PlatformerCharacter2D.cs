using System;
using UnityEngine;


namespace UnityStandardAssets._2D
{
    public class PlatformerCharacter2D : MonoBehaviour
    {
        [SerializeField] private float m_MaxSpeed = 10f;                    // The fastest the player can travel in the x axis.
        [SerializeField] private float m_JumpForce = 400f;                  // Amount of force added when the player jumps.
        [SerializeField] private float m_hoopBounce = 100f;
        [SerializeField] private int MaxJumpDelay = 5;                      // Number of frames after touching the ground that the jump will still be possible

        [SerializeField] private LayerMask m_WhatIsGround;                  // A mask determining what is ground to the character

        private Transform m_GroundCheck;                                    // A position marking where to check if the player is grounded.
        const float k_GroundedRadius = .2f; // Radius of the overlap circle to determine if grounded
        private bool m_Grounded;            // Whether or not the player is grounded.
        private Animator m_Anim;            // Reference to the player's animator component.
        private Rigidbody2D m_Rigidbody2D;
        private bool isJumping;

        /// <summary>
        /// Starts high so the first ground contact counts as a landing and plays the landing sound.
        /// </summary>
        private int framesSinceLastGrounded = Int32.MaxValue;


        private void Awake()
        {
            // Setting up references.
            m_GroundCheck = transform.Find("GroundCheck");
            m_Anim = GetComponentInChildren<Animator>();
            m_Rigidbody2D = GetComponent<Rigidbody2D>();
        }


        private void FixedUpdate()
        {
            m_Grounded = false;

            // The player is grounded if a circlecast to the groundcheck position hits anything designated as ground
            // This can be done using layers instead but Sample Assets will not overwrite your project settings.
            Collider2D[] colliders = Physics2D.OverlapCircleAll(m_GroundCheck.position, k_GroundedRadius, m_WhatIsGround);
            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i].gameObject != gameObject)
                {
                    // More than two steps off the ground counts as a fresh landing, so a brief
                    // loss of contact does not replay the sound.
                    if (framesSinceLastGrounded > 2) {
                        // just landed
                        AudioManager.instance.PlayOneShot("BallLand");
                    }
                    m_Grounded = true;
                    framesSinceLastGrounded = 0;
                    // Stops at the first collider that is not the ball itself, so the counter is
                    // not incremented this step.
                    return;
                }

            }
            // Steps since the last ground contact; canJump allows a jump while this is at most
            // MaxJumpDelay, 5 steps by default.
            if (framesSinceLastGrounded < Int32.MaxValue) {
                framesSinceLastGrounded++;
            }
        }

        /// <summary>
        /// Any collision ends the jump state, not only one with ground.
        /// </summary>
        void OnCollisionEnter2D(Collision2D coll) {
            isJumping = false;
        }



        public void Move(float move, bool jump)
        {
            // Only forward speed above the cap is clamped; negative x is left alone.
            if (m_Rigidbody2D.velocity.x > m_MaxSpeed) {
                m_Rigidbody2D.velocity = new Vector2(m_MaxSpeed, m_Rigidbody2D.velocity.y);
            }

            if (m_Grounded)
            {
                // On ground the horizontal speed is set outright, so move 1 drives at m_MaxSpeed
                // and move 0 stops horizontal motion.
                m_Rigidbody2D.velocity = new Vector2(move * m_MaxSpeed, m_Rigidbody2D.velocity.y);
            }

            // If the player should jump...
            if (jump)
            {
                // Add a vertical force to the player.
                if (isJumping)
                {
                    // A jump request while still marked as jumping adds the same force downward;
                    // isJumping clears on the next collision.
                    m_Rigidbody2D.AddForce(new Vector2(0f, -m_JumpForce));

                } else if (canJump()) {
                    isJumping = true;
                    m_Grounded = false;
                    // Pushing the counter past MaxJumpDelay blocks a second jump inside the grace
                    // window before the ball lands again.
                    framesSinceLastGrounded = MaxJumpDelay + 1;
                    // Vertical speed is zeroed first so every jump reaches the same height
                    // whatever the falling speed.
                    m_Rigidbody2D.velocity = new Vector2(m_Rigidbody2D.velocity.x, 0);
                    m_Rigidbody2D.AddForce(new Vector2(0f, m_JumpForce));
                    AudioManager.instance.PlayOneShot("BallJump");
                }
            }
        }


        private bool canJump() {
            return framesSinceLastGrounded <= MaxJumpDelay;
        }

        public void HoopBounce() {
            Debug.Log("Hoop bo unce");
            m_Rigidbody2D.AddForce(new Vector2(0f, m_hoopBounce));
        }

    }
}
