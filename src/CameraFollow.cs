/*
 * Keeps the camera on the followed object's X position and shakes its rotation on player death,
 * gem pickup and hoop pickup, with the strongest and longest shake for death. Only one Shake
 * coroutine runs at a time; a new request overwrites the shared amount and duration fields, so the
 * running coroutine continues with the new values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    [SerializeField]
    private Transform FollowTransform;

    public float startXOffset;

    public float shakeAmount, shakeDuration;
    private float shakePercentage;
    private float startAmount, startDuration;
    private bool isRunning;

    public bool smooth;
    public float smoothAmount = 5f;

    private void OnEnable()
    {
        Events.playerDied += PlayerDied;
        Events.coinTouched += GemPickup;
        Events.hoopTouched += HoopPickup;
    }

    private void OnDisable()
    {
        Events.playerDied -= PlayerDied;
        Events.coinTouched -= GemPickup;
        Events.hoopTouched -= HoopPickup;
    }

    private void Awake()
    {

        // On screens narrower than 0.75 width to height, enlarging the orthographic size keeps the
        // visible width of a 0.75 screen: aspect 0.5 makes the size 1.5 times larger.
        if (Camera.main.aspect < 0.75f)
        {
            Camera.main.orthographicSize = Camera.main.orthographicSize / (Camera.main.aspect / 0.75f);
        }

    }

    void LateUpdate () {

        // Only X follows the target, offset by startXOffset; height and depth stay fixed.
        transform.SetPositionAndRotation( new Vector3(FollowTransform.position.x + startXOffset, transform.position.y, transform.position.z), transform.rotation);
	}

    // Shake effect on player death
    void PlayerDied()
    {
        ShakeCamera(3f, 0.5f);
    }

    void GemPickup()
    {
        ShakeCamera(1f, 0.2f);
    }

    void HoopPickup()
    {
        ShakeCamera(0.5f, 0.1f);
    }

    void ShakeCamera()
    {
        startAmount = shakeAmount;
        startDuration = shakeDuration;

        if(!isRunning)
        {
            StartCoroutine(Shake());
        }
    }

    public void ShakeCamera(float amount, float duration)
    {
        shakeAmount = amount;
        startAmount = shakeAmount;
        shakeDuration = duration;
        startDuration = shakeDuration;

        if (!isRunning)
        {
            StartCoroutine(Shake());
        }
    }

    IEnumerator Shake()
    {
        isRunning = true;

        Quaternion startRotation = transform.localRotation;

        while (shakeDuration > 0.01f)
        {
            Vector3 rotationAmount = Random.insideUnitSphere * shakeAmount;
            // Only X and Y jitter; Z rotation is held at a fixed -17.8 degrees.
            rotationAmount.z = -17.8f;
            shakePercentage = shakeDuration / startDuration;
            // The shake decays linearly: halfway through the duration, the amount is half the
            // start.
            shakeAmount = startAmount * shakePercentage;

            shakeDuration -= Time.deltaTime;

            if (smooth)
            {
                transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(rotationAmount), Time.deltaTime * smoothAmount);
            }
            else
            {
                transform.localRotation = Quaternion.Euler(rotationAmount);
            }

            yield return null;
        }

        transform.localRotation = startRotation;
        isRunning = false;
    }


}
