/*
 * Bet button handler that passes its bid to the enclosing PlayerUI.
 */
using UnityEngine;

public class PlayerUIBet : MonoBehaviour
{
    public void Bet(int bet)
    {
        GetComponentInParent<PlayerUI>().Bet(bet);
    }
}
