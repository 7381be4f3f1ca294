/*
 * Feeds PlatformerCharacter2D each physics step with full rightward move input while
 * PlayerDeathCheck reports the player alive, and zero input with no jump otherwise. The jump
 * button event sets a one-shot flag that FixedUpdate passes on once and then clears.
 */
using UnityEngine;

namespace UnityStandardAssets._2D
{
    [RequireComponent(typeof (PlatformerCharacter2D))]
    public class Platformer2DUserControl : MonoBehaviour
    {
        private PlatformerCharacter2D m_Character;
        private PlayerDeathCheck m_deathCheck;

        private bool m_Jump;
        private Rigidbody2D rbody;


        private void Awake()
        {
            m_Character = GetComponent<PlatformerCharacter2D>();
            m_deathCheck = GetComponent<PlayerDeathCheck>();
            rbody = GetComponent<Rigidbody2D>();
        }

        private void OnEnable() {
            Events.jumpButtonPressed += SetJump;
        }

        private void OnDisable() {
            Events.jumpButtonPressed -= SetJump;
        }

        private void Update()
        {
        }


        private void FixedUpdate()
        {
            // Read the inputs.
            if (m_deathCheck.isAlive) {
                // Move input 1 drives the character at its full maximum speed whenever it is
                // grounded.
                m_Character.Move(1, m_Jump);
            }
            else {
                m_Character.Move(0, false);
            }

            // Clearing after every step means each press is used at most once; a press between
            // steps waits for the next FixedUpdate.
            m_Jump = false;
        }

        private void SetJump() {
            // A second press before the flag is consumed, or a press after death, is ignored.
            if (m_Jump == false && m_deathCheck.isAlive)
            {
                // Only jump if rolling
                if (rbody.velocity.x > 1.0f) {
                    m_Jump = true;
                }
            }

        }
    }
}
