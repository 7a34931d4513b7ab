public enum PlayerSpellType
{
    Null,
    TrueShoot,
    SmallTrueShoot,
    NormalTrueShoot,
    StrongTrueShoot,
    RangeHeal,
    Hallelujah,
    AoeAttack
}
