/// <summary>
/// Shared enum types that name the game's fixed choices, from difficulty and hit kinds to owners,
/// object pools, text and sound categories.
/// </summary>
public enum ActivationType
{
    or,
    and,
    swap
}

public enum BounceType
{
    none,
    refect,
    normal
}

public enum CargoStat
{
    inactive, active, vulnerable
}

public enum Difficulty
{
    Easy,
    Normal,
    Hard,
    Expert,
    BlackHole
}

public enum HitType
{
    /// <summary>
    /// Crush is given AoeOverClock's value, so the two compare equal and cannot be told apart at
    /// run time.
    /// </summary>
    Shot, Collision, InstaKill, Aoe, AoePlayer, OverClock, AoeOverClock, Crush = AoeOverClock
}

public enum Owner
{
    player0, player1,player2,player3, none
}

public enum PoolType
{
    playerProjectile,
    playerProjectileFXs,
    mob,
    mobProjectile,
}

public enum LocalizedTextType
{
    Generic,
    UI,
    Tuto
}

public enum SoundType
{
    gameSoundPitched,
    gameSoundNotPitched,
    uiSound
}
