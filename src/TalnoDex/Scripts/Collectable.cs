using System;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

namespace TalnoDex.Scripts
{
    /// <summary>
    /// A pickup in a level. Touching it as the player collects it: the collect event runs (or the
    /// action that replaced it), the pickup leaves the hint list and is destroyed.
    /// </summary>
    public class Collectable : MonoBehaviour
    {
        /// <summary>
        /// Stored as ints in item collections and saves: keep existing numbers fixed.
        /// </summary>
        public enum CollectionType
        {
            Ammo = 0,
            Health = 1,
            Weapon = 2,
            RedCard = 3,
            BlueCard = 4,
            YellowCard = 5,
            BlackCard = 6
        }

        [Serializable]
        public class OptionalCollectionType
        {
            public bool HasValue;
            public CollectionType Value;
        }

        [SerializeField] public CollectionType _CollectionType;
        [SerializeField] public Ammo _Ammo;
        [SerializeField] public global::Weapon _Weapon;
        [SerializeField] private int addToAmmoTotal;
        [SerializeField] public int _AmmoInWeapon;
        [SerializeField] private GameObjectCollection hintTargets;
        [SerializeField] private UnityEvent onCollect;

        private Action onCollectOverride;

        public int _AddToAmmoTotal
        {
            get => addToAmmoTotal;
            set => addToAmmoTotal = value;
        }

        public void OverrideAmmoInWeapon(int ammo)
        {
            _AmmoInWeapon = ammo;
        }

        /// <summary>
        /// Replaces the collect event, e.g. a loot chest that must know its item was taken.
        /// </summary>
        public void OverrideOnCollectEvent(Action onCollected)
        {
            onCollectOverride = onCollected;
        }

        public void AddToHintList()
        {
            if (hintTargets != null && !hintTargets.List.Contains(gameObject))
                hintTargets.List.Add(gameObject);
        }

        /// <summary>
        /// Removes the pickup without collecting it.
        /// </summary>
        public void OnHardDestroy()
        {
            hintTargets?.List.Remove(gameObject);
            Destroy(gameObject);
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!other.CompareTag("Player"))
                return;

            if (onCollectOverride != null)
                onCollectOverride();
            else
                onCollect?.Invoke();
            OnHardDestroy();
        }
    }
}
