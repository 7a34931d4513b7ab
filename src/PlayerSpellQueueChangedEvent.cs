/*
 * A parameterless Unity event raised whenever the player's spell queue changes.
 */
using UnityEngine.Events;

public class PlayerSpellQueueChangedEvent : UnityEvent
{
    
}
