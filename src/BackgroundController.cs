/*
 * Cross-fades world backgrounds when the player enters a new world: the new world's sprite is
 * shown fully opaque one sorting step below the current one, which then fades out over TimeToFade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BackgroundController : MonoBehaviour
{

    [SerializeField]
    private List<SpriteRenderer> Backgrounds;
    [SerializeField]
    private GameController gameController;

	private int currentBackground;
    private float TimeToFade = 0.5f;

	private void OnEnable()
	{
		Events.playerEnteredNewWorld += ChangeBackground;
	}

	private void OnDisable()
	{
        Events.playerEnteredNewWorld -= ChangeBackground;
	}

    void ChangeBackground()
    {
        int newVisWorld = gameController.currentVisualWorld;

        // Disable previous background renderers
        foreach(var background in Backgrounds)
        {
            background.enabled = false;
        }

        // Enable visible world backgrouns
        Backgrounds[currentBackground].enabled = true;
        Backgrounds[newVisWorld].enabled = true;
        Backgrounds[newVisWorld].color = new Color(Backgrounds[newVisWorld].color.r, Backgrounds[newVisWorld].color.g, Backgrounds[newVisWorld].color.b, 1);

        // Placing the new background just behind the old one lets it show through as the old one
        // fades.
        Backgrounds[newVisWorld].sortingOrder = Backgrounds[currentBackground].sortingOrder - 1;

        StartCoroutine(FadeBackground(Backgrounds[currentBackground]));
        currentBackground = newVisWorld;
    }

    IEnumerator FadeBackground(SpriteRenderer sRend)
    {
        float timer = TimeToFade;
        while(sRend.color.a > 0)
        {
            // Alpha is the remaining fraction of TimeToFade: with 0.5 seconds, after 0.25 seconds
            // it is 0.5; the loop ends once alpha reaches zero or below.
            sRend.color = new Color(sRend.color.r, sRend.color.g, sRend.color.b, timer/TimeToFade);
            timer -= Time.deltaTime;
            yield return null;
        }
    }
}
