using UnityEngine;

namespace Mission
{
    /// <summary>
    /// Numbers are explicit, so reordering the members leaves each team's value unchanged.
    /// </summary>
    public enum SpaceshipTeam
    {
        Red = 0, //Player's team
        Green = 1, //Enemy's Team
        Blue = 2, //Allies' team
        Yellow = 3, //Neutral team
        Purple = 4,
        Indigo = 5,
    }
}
