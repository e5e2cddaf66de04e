/// <summary>
/// Kinds of challenge action; None, first, is the default value zero.
/// </summary>
public enum ChallengeActionType {
    None,
    LootLocker,
    ActivateGenerator,
    SatellitePhone,
    Pumps,
    ScientistData,
    GatherSuitcase,
    OpenCage,
}
