/*
 * Scales the sprite on this object once in Start so that it spans the main orthographic camera's
 * view along the camera's longer axis.
 */
using UnityEngine;


public class FullscreenSprite : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		SpriteRenderer sprite = GetComponent<SpriteRenderer>();
		float cameraHeight = Camera.main.orthographicSize * 2;
		Vector2 cameraSize = new Vector2(Camera.main.aspect * cameraHeight, cameraHeight);
		Vector2 spriteSize = sprite.sprite.bounds.size;

		Vector2 scale = transform.localScale;
		// Example: an orthographic size of 5 gives a view 10 high, 16 wide at aspect 1.6, so a
		// 4-wide sprite is scaled by 4.
		if(cameraSize.x >= cameraSize.y){
			scale *= cameraSize.x / spriteSize.x;
		}else{
			scale *= cameraSize.y / spriteSize.y;
		}

		transform.localScale = scale;
	}
}
