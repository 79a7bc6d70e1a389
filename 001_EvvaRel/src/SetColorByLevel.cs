/*
 * Tints this object's tk2d sprite with the player-level color from VIPColors on start, then again
 * each time a level-up begins.
 */
using UnityEngine;

public class SetColorByLevel : MonoBehaviour
{
    private tk2dBaseSprite sprite;

    private void Start()
    {
        sprite = GetComponent<tk2dBaseSprite>();
        if (sprite != null)
        {
            sprite.color = VIPColors.GetPlayerLevelColor();
            EventManager.LevelUpStart += OnLevelUpStart;
        }
    }

    private void OnLevelUpStart(int newLevel, decimal chipAmount, decimal loyaltyAmount)
    {
        sprite.color = VIPColors.GetPlayerLevelColor();
    }


    private void OnDestroy()
    {
        // The handler is subscribed only when a sprite was found, so the same check guards
        // removing it.
        if (sprite != null)
        {
            EventManager.LevelUpStart -= OnLevelUpStart;
        }
    }
}
