/*
 * Gives every challenge tag an explicit integer, grouped by kind into numeric bands: values below
 * 100 for object tags, hundreds for hunts, then thousands for item collection, kill score,
 * actions, combos and point gains. Because each value is assigned explicitly, adding a tag
 * anywhere leaves the numbers of the others unchanged. A second enum names the two combo challenge
 * kinds.
 */
using System;


[Serializable]
public enum ChallengeTag {

    /// <summary>
    /// Default is 0, the value an unset ChallengeTag field holds.
    /// </summary>
    Default = 0,

    CCTV_3 = 1,
    CCTV_5 = 2,
    CCTV_8 = 4,
    /// <summary>
    /// CCTV_4 is 5 even though it is written after CCTV_8 = 4, because only the assigned number
    /// counts, not declaration order.
    /// </summary>
    CCTV_4 = 5,

    Incubator_4 = 20,
    Incubator_8 = 24,

    Mobile_Phone1 = 30,

    FireExtinguisher4 = 31,
    FireExtinguisher6 = 33,
    FireExtinguisher8 = 35,

    Nest_3 = 40,
    Nest_4 = 41,
    Nest_6 = 42,
    Nest_8 = 43,
    Nest_10 = 44,
    Nest_12 = 45,
    Nest_20 = 48,

    Box_8 = 49,
    Box_10 = 50,
    Box_12 = 51,
    Box_14 = 52,
    Box_16 = 53,
    Box_18 = 54,
    Box_20 = 55,

    Gas_Cylinder_3 = 60,
    Gas_Cylinder_12 = 67,
    Gas_Cylinder_14 = 68,

    Barrel_7 = 70,

    SatellitaryTransmitter_3 = 75,

    /// <summary>
    /// Hunt tags span 100 to 910. The trailing number in a name is not its value:
    /// Hunt_Compsognathus_5 equals 100.
    /// </summary>
    Hunt_Compsognathus_5 = 100,
    Hunt_Compsognathus_10 = 110,
    Hunt_Compsognathus_15 = 120,
    Hunt_Compsognathus_20 = 130,

    Hunt_Rugosodon_2 = 189,
    Hunt_Rugosodon_3 = 190,

    Hunt_Velociraptor_5 = 200,
    Hunt_Velociraptor_10 = 210,
    Hunt_Velociraptor_15 = 220,
    Hunt_Velociraptor_20 = 230,
    Hunt_Velociraptor_25 = 235,
    Hunt_Velociraptor_30 = 240,

    Hunt_Pteranodon_5 = 300,
    Hunt_Pteranodon_8 = 305,
    Hunt_Pteranodon_10 = 310,
    Hunt_Pteranodon_15 = 320,
    Hunt_Pteranodon_20 = 330,

    Hunt_Dilophosaur_10 = 400,
    Hunt_Dilophosaur_15 = 405,
    Hunt_Dilophosaur_20 = 410,
    Hunt_Dilophosaur_30 = 420,

    Hunt_Plesiosaurus_4 = 450,

    Hunt_Stegosaurus_1 = 500,

    Hunt_Brachiosaurus_1 = 510,
    Hunt_Brachiosaurus_2 = 511,
    Hunt_Spinosaurus_1 = 550,

    Hunt_Triceratops_2 = 575,

    Hunt_Archaeamphora_3 = 598,
    Hunt_Archaeamphora_5 = 600,

    Hunt_Tyrannosaurus_1 = 700,

    Hunt_Dimetrodon_10 = 800,
    Hunt_Dimetrodon_15 = 810,

    Hunt_Parasaurolophus_10 = 900,
    Hunt_Parasaurolophus_15 = 910,

    /// <summary>
    /// ItemCollect tags fill the band from 4900 to 5226.
    /// </summary>
    ItemCollect_MoonCrest_2_LVL9 = 4900,

    ItemCollect_MoonCrest_3 = 5000,
    ItemCollect_MoonCrest_3_LVL5 = 5010,
    ItemCollect_MoonCrest_3_LVL13 = 5020,
    ItemCollect_MoonCrest_3_LVL15 = 5030,

    ItemCollect_SunCrest_2_LVL11 = 5090,
    ItemCollect_SunCrest_2_LVL13 = 5092,
    ItemCollect_SunCrest_2_LVL15 = 5096,

    ItemCollect_SunCrest_3 = 5100,
    ItemCollect_SunCrest_3_LVL7 = 5110,
    ItemCollect_SunCrest_3_LVL15 = 5120,
    ItemCollect_SunCrest_3_LVL17 = 5122,

    ItemCollect_StarCrest_3 = 5200,
    ItemCollect_StarCrest_3_LVL3 = 5210,
    ItemCollect_StarCrest_3_LVL9 = 5220,
    ItemCollect_StarCrest_3_LVL11 = 5223,
    ItemCollect_StarCrest_3_LVL15 = 5226,

    KillScore_1000 = 10000,
    KillScore_2500 = 10010,

    /// <summary>
    /// Action tags run from 14992 to 15100, and their names parallel the ChallengeActionType
    /// members, though neither enum's values refer to the other.
    /// </summary>
    Action_LootLocker_5 = 14992,
    Action_LootLocker_6 = 14993,
    Action_LootLocker_8 = 14995,
    Action_LootLocker_10 = 14996,
    Action_LootLocker_15 = 15000,
    Action_ActivateGenerator_5 = 15050,
    Action_FindSatellitePhone_1 = 15060,
    Action_ActivatePumps_3= 15070,
    Action_RetrieveScientistData_4 = 15080,
    Action_GatherSuitcase_4 = 15090,
    Action_OpenCage_2 = 15100,

    /// <summary>
    /// ComboScore and ComboKillInRow tags share the band from 20000 upward.
    /// </summary>
    ComboScore_1000 = 20000,
    ComboScore_1500 = 20010,
    ComboScore_2500 = 20020,
    ComboKillInRow_6 = 20096,
    ComboKillInRow_8 = 20100,
    ComboKillInRow_12 = 20104,

    SpinosaurPoop_1 = 21000,

    Gain_Points_20000 = 22000,
    Gain_Points_40000 = 22100,
    Gain_Points_60000 = 22200,
}

/// <summary>
/// Starts at 1, so the default value 0 of this enum matches no named member.
/// </summary>
public enum ComboChallengeType {
    EnemiesInRow = 1,
    TotalScore = 2,
}
