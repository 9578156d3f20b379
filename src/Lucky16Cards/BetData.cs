using System;

namespace Lucky16Cards
{
    /// <summary>
    /// One ledger entry pairing a bet spot with the total staked on it.
    /// </summary>
    [Serializable]
    public class BetData
    {
        public BetAmount bet; // The bet object
        public float amount; // Amount placed on this bet
    }
}
