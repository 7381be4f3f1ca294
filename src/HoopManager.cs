/*
 * Handles one hoop: it scores the hoop when the player falls through, reports it as missed once
 * the player has passed it, and breaks and fades it out. The combo this hoop completes is read
 * from GameController before the hoop-touched event, because that event is what updates the
 * streak.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(Animator))]
public class HoopManager : MonoBehaviour {
    private Animator animator;
    public ParticleSystem particles;
    public ParticleSystem specialParticles;
    private Transform PlayerTransform;
    [SerializeField]
    private List<Collider2D> HoopColliders;
    [SerializeField]
    private float missedDistance = 0.5f;
    public Text scoreText;
    private bool hoopMissed;
    private GameController gController;
    private Combo combo;

    // Use this for initialization
    void Start () {
        PlayerTransform = GameObject.FindGameObjectWithTag(Enums.Tags.Player).transform;
        animator = GetComponent<Animator>();
        gController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
    }

    void OnTriggerEnter2D(Collider2D other) {
        if (other.gameObject.tag == Enums.Tags.Player) {
            // A player moving upward through the hoop does not score; only a downward pass counts.
            if (other.attachedRigidbody.velocity.y > 0) {
                return;
            }
            combo = gController.getNextCombo();
            if (combo != null) {
                scoreText.text = "+" + combo.hoopCount;
                scoreText.color = combo.textColor; 
            }
            PlayHoopAudio(combo != null);
            BreakHoop();
            Events.OnHoopTouched();
            // Setting this on a score as well stops Update from later reporting a miss for the
            // same hoop.
            hoopMissed = true;
        }
    }

    public void BreakHoop() {
        // Colliders are turned off so the player cannot trigger the hoop twice.
        foreach (Collider2D collider in HoopColliders) {
            collider.enabled = false;
        }
        if (gController.getNextCombo() != null) {
            specialParticles.Play();
        }
        else {
            particles.Play();
        }
        animator.SetTrigger("Break");
        StartCoroutine(FadeOut());
    }

    IEnumerator<WaitForFixedUpdate> FadeOut() {
        float time = 0.5f;
        SpriteRenderer[] sRends = GetComponentsInChildren<SpriteRenderer>();
        // Waits ten physics steps, then lowers alpha from 1 to 0 over 0.5 seconds. At a 0.02 s
        // fixed step, the fade takes about 25 steps.
        for (int x = 0; x < 10; x++) {
            yield return new WaitForFixedUpdate();
        }
        float timer = time;
        while (timer >= 0.0f) {
            foreach (SpriteRenderer sRend in sRends) {
                sRend.color = new Color(1f, 1f, 1f, timer / time);
            }
            timer -= Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
            
        }
        foreach (SpriteRenderer sRend in sRends) {
            sRend.color = new Color(1f, 1f, 1f, 0.0f);
        }
    }

    // Update is called once per frame
    void Update () {
        // If we have not been missed
        if (!hoopMissed) {
            // Only horizontal distance matters: the hoop counts as missed once the player is more
            // than missedDistance to its right.
            if ((PlayerTransform.position.x - transform.position.x) > missedDistance) {
                Events.OnHoopMissed();
                Debug.Log("Hoop missed");
                hoopMissed = true;
            }
        }
    }

    public void DestroySelf() {
        Destroy(this);
    }

    private void PlayHoopAudio(bool combo) {
        AudioManager.instance.Play(combo ? "HoopPickup2" : "HoopPickup1");
    }
}
