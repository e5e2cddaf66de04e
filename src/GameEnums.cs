/// <summary>
/// Declares the game's shared enumerations: dialogue IDs, decorations, difficulty, items and their
/// types, level and controller kinds, glyphs, spawn and discard options, tiers and VHS tapes. Two
/// of them are flag sets whose members combine bitwise. Several are Serializable, so Unity stores
/// their numeric values. Those numbers must stay fixed for stored data to keep its meaning.
/// </summary>
public enum DIALOGUE_ID
{
    None = 0,
    HUB_NPC1 = 1,
    ENDLESS_NPC1 = 51,
    EXPEDITION_NPC1 = 61,
    /// <summary>
    /// Mission IDs step by 100, and the count runs on across episodes: E1M8 is 801 and E2M1
    /// continues at 901. NPC numbers sit in the last two digits.
    /// </summary>
    E1M1_NPC1 = 101,
    E1M1_NPC2 = 102,
    E1M1_NPC3 = 103,
    E1M1_NPC4 = 104,
    E1M2_NPC1 = 201,
    E1M2_NPC2 = 202,
    E1M2_NPC3 = 203,
    E1M3_NPC1 = 302,
    E1M3_NPC2 = 303,
    E1M4_NPC1 = 401,
    E1M4_NPC2 = 402,
    E1M4_NPC3 = 403,
    E1M5_NPC1 = 501,
    E1M5_NPC2 = 502,
    E1M5_NPC3 = 503,
    E1M6_NPC1 = 601,
    E1M6_NPC2 = 602,
    E1M6_NPC3 = 603,
    E1M7_NPC1 = 701,
    E1M7_NPC2 = 702,
    E1M7_NPC3 = 703,
    E1M8_NPC1 = 801,
    E2M1_NPC1 = 901,
    E2M1_NPC2 = 902,
    E2M1_NPC3 = 903,
    E2M2_NPC1 = 1001,
    E2M2_NPC2 = 1002,
    E2M2_NPC3 = 1003,
    E2M3_NPC1 = 1101,
    E2M3_NPC2 = 1102,
    E2M3_NPC3 = 1103,
    E2M3_NPC4 = 1104
}

public enum DecorationID
{
    None = 0,
    CameraCCTV = 1,
    Nest = 2,
    Barrel = 3,
    Incubator = 4,
    MobilePhone = 5,
    /// <summary>
    /// No member has value 6; casting 6 to DecorationID gives an unnamed value.
    /// </summary>
    FireExtinguisher = 7,
    DestroyableBox = 8,
    GasCylinder = 9,
    SatellitaryTransmitter = 10
}

public enum DifficultyLevel
{
    Casual = 0,
    Standard = 1,
    Hard = 2,
    VeryHard = 3,
    Extreme = 4
}

/// <summary>
/// Flag values are powers of two, so options combine with |. For example, DiscardOnOutOfRange |
/// DiscardWhenDisabled is 3, and None (0) means no option is set.
/// </summary>
[System.Flags]
public enum DiscardOption
{
    None = 0,
    DiscardOnOutOfRange = 1,
    DiscardWhenDisabled = 2,
    Other = 4
}

[System.Serializable]
public enum ExpeditionChallengeType
{
    Default = 0,
    Action = 1,
    Hunting = 2,
    ItemCollecting = 3,
    DecorationDestroying = 4,
    Combo = 5,
    Points = 6
}

public enum GameControllerType
{
    None = 0,
    KeyboardAndMouse = 1,
    DualShock4 = 2,
    DualSense = 3,
    Xbox360 = 4,
    XboxOne = 5
}

public enum GameLevelObjectType
{
    None = 0,
    Decoration = 1,
    Door = 2,
    Wall = 3,
    Enemy = 4,
    Light = 5,
    Shadows = 6
}

public enum GlyphType
{
    None = 0,
    Keyboard = 1,
    DualShock4 = 2,
    DualSense = 3,
    Xbox360 = 4,
    XboxOne = 5,
    Mouse = 6
}

/// <summary>
/// Values are grouped in numeric blocks: gear 1–6, weapons 50–120, crests and passes 500–503,
/// Flashlight 600, parts 700–706, combos 1001–1003 and ammo 2001–2006. A new item should go in its
/// group's block.
/// </summary>
[System.Serializable]
public enum ItemID
{
    None = 0,
    GasMask = 1,
    DivingSuit = 2,
    Exoskeleton = 3,
    DamageResistance_Light = 4,
    DamageResistance_Medium = 5,
    DamageResistance_Heavy = 6,
    /// <summary>
    /// Each weapon family takes a block of ten, with variants in consecutive numbers, e.g. shotguns
    /// 70–72.
    /// </summary>
    TaserStrong = 50,
    TaserDefault = 51,
    PistolDefault = 60,
    PistolAutomatic = 61,
    ShotgunDefault = 70,
    ShotgunDoubleShoot = 71,
    ShotgunTripleShoot = 72,
    SubmachineGunDefault = 80,
    SubmachineGunSemiAutomatic = 81,
    CrossbowDefault = 90,
    CrossbowTripleShoot = 91,
    LaserDefault = 100,
    LaserPulse = 101,
    LaserRapid = 102,
    GrenadeDefault = 110,
    GrenadeOnImpact = 111,
    FlameLauncherDefault = 120,
    MoonCrest = 500,
    StarCrest = 501,
    SunCrest = 502,
    ShootingRangePass = 503,
    Flashlight = 600,
    CompoundF = 700,
    CircuitBoard = 701,
    Scrap = 702,
    VisitorPass = 703,
    RoboticAssembly = 704,
    SensorRE = 705,
    CryogenicStorage = 706,
    ComboGodMode = 1001,
    ComboDoubledPoints = 1002,
    ComboTrippledPoints = 1003,
    AmmoPistol = 2001,
    AmmoShotgun = 2002,
    AmmoSubmachinegun = 2003,
    AmmoCrossbow = 2004,
    AmmoLaser = 2005,
    AmmoGrenade = 2006
}

[System.Serializable]
public enum ItemType
{
    Default = 0,
    Armor = 1,
    Boost = 2,
    Attack = 3,
    Weapon = 4,
    Special = 5,
    Consumable = 6
}

public enum LevelType
{
    Story = 0,
    Wave = 1,
    Expedition = 2,
    HUB = 3,
    Boss = 4
}

[System.Serializable]
public enum LoadAIStateMode
{
    None = 0,
    Classic = 1,
    Override = 2
}

public enum ModiffierType
{
    PlayerLevel = 0,
    CrisisLevel = 1
}

/// <summary>
/// A flag set like DiscardOption; CheckLocalSpawnLimit | ScentSpawn is 9, and testing one option
/// needs a bitwise check rather than equality.
/// </summary>
[System.Flags]
public enum SpawnOption
{
    None = 0,
    CheckLocalSpawnLimit = 1,
    CheckGlobalNotDeadCommonMax = 2,
    CheckGlobalNotDeadMax = 4,
    ScentSpawn = 8
}

/// <summary>
/// Default is zero and Tier1 to Tier3 match their numbers 1 to 3.
/// </summary>
public enum TierType
{
    Default = 0,
    Tier1 = 1,
    Tier2 = 2,
    Tier3 = 3
}

public enum VHS_Type
{
    None = 0,
    LastMan = 1,
    LostWorld = 2,
    Nosferatu = 3,
    Plan9 = 4,
    Potiomkin = 5,
    Yongary = 6,
    NightOfTheDead = 7,
    WhiteZombie = 8,
    ItsAlive = 9,
    SnowCreature = 10,
    Loreta_intro_complex = 11
}
