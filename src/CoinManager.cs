/*
 * On contact with the player, plays the pickup sound and animation and raises the coin touched
 * event; DestroySelf removes only this component.
 */
using UnityEngine;

public class CoinManager : MonoBehaviour
{
    [SerializeField]
    Animator animator;

    private void Start()
    {

    }


	void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == Enums.Tags.Player)
        {
            PickupCoin();
			Events.OnCoinTouched ();
        }
    }

    public void PickupCoin()
    {
        AudioManager.instance.Play("CoinPickup");
        animator.SetTrigger("CoinPickup");
    }

    void Update () {
		
	}

    public void DestroySelf()
    {
        Destroy(this);
    }
}
