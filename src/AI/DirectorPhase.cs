/*
 * Lists three director phases; BuildUp is the zero value, so it is the default.
 */
namespace AI
{
    public enum DirectorPhase
    {
        BuildUp = 0,
        Peak = 1,
        Relax = 2
    }
}
