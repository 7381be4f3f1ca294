/*
 * Sets sorting order and sprite on the first child SpriteRenderer; SetSortingOrder caches that
 * renderer, so it must run before SetSprite.
 */
using UnityEngine;

public class BlockSprite : MonoBehaviour
{
    #region PRIVATE_VARIABLES

    private SpriteRenderer sRend;

    #endregion


    #region PUBLIC_METHODS

    public void SetSortingOrder(int order)
    {
        sRend = gameObject.GetComponentInChildren<SpriteRenderer>();
        sRend.sortingOrder = order;
    }

    public void SetSprite(Sprite sprite)
    {
        if(sRend.sprite != sprite)
        {
            sRend.sprite = sprite;
        }
    }

    #endregion

}
