/*
 * Contract for an AI driver given a game object, controller and AIState, then updated, notified
 * and destroyed.
 */
using UnityEngine;

public interface IBaseAI
{
    void Init(GameObject gObject, TalnoDex.Scripts.NonPlayer.NonPlayerController entity, AIState state);
    void Update();
    void Notify(int ID, object Params);
    void Destroy();
    IState GetState();
}
