/// <summary>
/// A notice line for a tutorial hint: shows the hint's localized text.
/// </summary>
public class TutorialHintUI : CollectableUI
{
    public void Set(TutorialHintData tutorialHintData)
    {
        SetTerm(tutorialHintData.LocKey);
    }
}
