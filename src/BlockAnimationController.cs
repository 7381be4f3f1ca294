/*
 * Animates an obstacle's blocks into place once a matching trigger fires. InitializeAnimation
 * computes a start and goal position from the animation data, moves the block to the start and
 * hides its sprites. A player collision or a named trigger collider then calls TriggerHit, which
 * runs the Animate coroutine. Animate waits the delay, plays an optional sound, lerps the block
 * toward the goal over AnimationTime while fading sprites in, and finally snaps to the goal at
 * full opacity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlockAnimationController : MonoBehaviour
{

    #region PRIVATE_VARIABLES

    BlockAnimationData animationData;
    Obstacle obstacle;

    bool initialized;
    bool isAnimating;

    Vector3 startPosition = Vector3.zero;
    Vector3 goalPosition = Vector3.zero;
    float fadeInTime = 0.3f;
    SpriteRenderer[] sRendList;

    #endregion



    #region PUBLIC_METHODS

    public void InitializeAnimation(BlockAnimationData animationData, Obstacle parent)
    {
        // Cleared first so a block with no data, or with a None trigger or type, ignores
        // collisions.
        initialized = false;

        this.animationData = animationData;
        obstacle = parent;

        if (animationData == null)
        {
            return;
        }

        if (animationData.AnimationTrigger == Enums.BlockAnimationStartTrigger.None || animationData.AnimationType == Enums.BlockAnimationType.None)
        {
            return;
        }

        // Save goal position
        goalPosition = transform.position;

        // Calculate start position
        switch (animationData.AnimationType)
        {
            // Offsets are in grid steps: BottomUp starts MoveDistance rows below and MoveDistance
            // GridXOffset steps left of the goal, so MoveDistance 2 starts two rows down.
            case Enums.BlockAnimationType.BottomUp:
                startPosition = new Vector3(goalPosition.x - animationData.MoveDistance*Enums.GridXOffset, goalPosition.y - animationData.MoveDistance*Enums.GridSize.y,goalPosition.z);
                break;
            case Enums.BlockAnimationType.TopDown:
                startPosition = new Vector3(goalPosition.x + animationData.MoveDistance * Enums.GridXOffset, goalPosition.y + animationData.MoveDistance * Enums.GridSize.y, goalPosition.z);
                break;
            case Enums.BlockAnimationType.LeftToRight:
                startPosition = new Vector3(goalPosition.x - animationData.MoveDistance, goalPosition.y, goalPosition.z);
                break;
            case Enums.BlockAnimationType.RightToLeft:
                startPosition = new Vector3(goalPosition.x + animationData.MoveDistance, goalPosition.y, goalPosition.z);
                break;
            // Fall is the reverse: the block starts where it was placed and ends MoveDistance grid
            // steps below it.
            case Enums.BlockAnimationType.Fall:
                startPosition = transform.position;
                goalPosition = new Vector3(startPosition.x - animationData.MoveDistance*Enums.GridXOffset, startPosition.y - animationData.MoveDistance * Enums.GridSize.y, startPosition.z);
                break;
            default:
                Debug.LogError("Not implemented yet.");
                break;
        }

        // Set position
        transform.position = startPosition;

        // Prepare Sprites
        sRendList = GetComponentsInChildren<SpriteRenderer>();
        // Hides the sprites until the move begins; this has no effect unless FadeIn is set.
        SetSpritesOpacity(0.0f);

        initialized = true;
        isAnimating = false;
    }


    #endregion


    #region PRIVATE_METHODS

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if(!initialized)
        {
            return;
        }

        if (coll.gameObject.tag == Enums.Tags.Player)
        {
            TriggerHit(Enums.BlockAnimationStartTrigger.Player);
        }
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        if (!initialized)
        {
            return;
        }

        if (coll.tag != Enums.Tags.BlockAnimTrigger)
        {
            return;
        }

        // The trigger collider's name picks which start trigger it represents; other names are
        // ignored.
        switch(coll.name)
        {
            case "Player":
                TriggerHit(Enums.BlockAnimationStartTrigger.PlayerTrigger);
                break;
            case "Mid":
                TriggerHit(Enums.BlockAnimationStartTrigger.MidTrigger);
                break;
            case "Front":
                TriggerHit(Enums.BlockAnimationStartTrigger.FrontTrigger);
                break;
        }
    }

    /// <summary>
    /// Starts Animate only when the trigger matches the configured one; animationData must be set,
    /// which holds whenever the collision handlers get past their initialized check.
    /// </summary>
    public void TriggerHit(Enums.BlockAnimationStartTrigger trigger)
    {
        // Cancel if no match
        if (animationData.AnimationTrigger != trigger)
        {
            return;
        }

        StartCoroutine(Animate());
    }

    IEnumerator Animate()
    {
        // isAnimating is never cleared afterwards, so each initialization animates at most once.
        if(isAnimating)
        {
            yield break;
        }

        isAnimating = true;

        // Delay
        if(animationData.AnimationDelay > 0.0f)
        {
            float timer = 0;
            // The delay is counted in fixed steps, matching the physics-timed movement below.
            while (timer <= animationData.AnimationDelay)
            {
                yield return new WaitForFixedUpdate();
                timer += Time.fixedDeltaTime;
            }
        }

        // Sound
        if(animationData.Sound == (int)Enums.BlockAnimationSound.BlockMove)
        {
            AudioManager.instance.PlayOneShot("BlocksMoving");
        }

        // Move
        float elapsedTime = 0f;
        while (elapsedTime <= animationData.AnimationTime)
        {
            transform.position = Vector3.Lerp(startPosition, goalPosition, elapsedTime / animationData.AnimationTime);

            // Opacity reaches 1 after fadeInTime: at 0.15 seconds into a move it is 0.5,
            // independent of AnimationTime.
            SetSpritesOpacity(elapsedTime / fadeInTime);
            yield return new WaitForFixedUpdate();
            elapsedTime += Time.fixedDeltaTime;
        }

        if(animationData.FadeIn)
        {
            if(animationData.AnimationType == Enums.BlockAnimationType.BottomUp || animationData.AnimationType == Enums.BlockAnimationType.TopDown)
            {
                AudioManager.instance.PlayOneShot("BlockFadeIn");
            }
        }
        // The loop can stop short of t = 1, so the final position and opacity are set exactly
        // here.
        SetSpritesOpacity(1.0f);
        transform.position = goalPosition;
    }


    private void SetSpritesOpacity(float opacity)
    {
        // Skip if opacity is not needed
        if (!animationData.FadeIn)
            return;

        foreach(var sr in sRendList)
        {
            // Color is reset to white with the given alpha, replacing any tint on the renderers.
            sr.color = new Color(1, 1, 1, opacity);
        }
    }

    #endregion
}
