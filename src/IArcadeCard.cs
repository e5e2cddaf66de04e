/*
 * Contract for an arcade card that initializes, moves its selection by a direction vector, gets
 * selected and can be locked.
 */
using UnityEngine;

public interface IArcadeCard
{
    void Init();
    void ChangeSelection(Vector3 direction);
    void Select();
    bool IsLocked { get; set; }
}
