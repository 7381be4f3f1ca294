/*
 * Raises the entered-new-world event once, when a collider named Player and tagged
 * BlockAnimTrigger enters, then destroys itself.
 */
using UnityEngine;

public class NewWorldTrigger : MonoBehaviour {
    private bool triggered = false;
    
    private void OnTriggerEnter2D(Collider2D coll) {
        if (triggered || !coll.tag.Equals(Enums.Tags.BlockAnimTrigger) || !coll.name.Equals("Player")) {
            return;
        }
        
        Events.OnPlayerEnteredNewWorld();
        triggered = true;
        Destroy(gameObject);
    }
}
