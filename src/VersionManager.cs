using System.Collections.Generic;

/// <summary>
/// Brings a save written by an older version up to the current save version. Each upgrade use
/// case lifts a save to its own version, so a save of version 2 runs the upgrades to 3, 4 and 5
/// in turn, each feeding the next. Exceptions are left to the caller.
/// </summary>
public class VersionManager : MonoSingleton<VersionManager>
{
    private readonly SortedDictionary<int, IUpgradeUseCase> upgradeUseCases = new SortedDictionary<int, IUpgradeUseCase>();

    private new void Awake()
    {
        base.Awake();
        upgradeUseCases[3] = gameObject.AddComponent<UpgradeUseCase_3>();
        upgradeUseCases[4] = gameObject.AddComponent<UpgradeUseCase_4>();
        upgradeUseCases[5] = gameObject.AddComponent<UpgradeUseCase_5>();
    }

    public string UpgradeSave(string save, int saveVersion, out bool isModified)
    {
        isModified = false;
        foreach (var upgrade in upgradeUseCases)
        {
            if (upgrade.Key > saveVersion && upgrade.Key <= ELVARO_Constants.SaveVersion)
            {
                save = upgrade.Value.Upgrade(save);
                isModified = true;
            }
        }

        return save;
    }
}
