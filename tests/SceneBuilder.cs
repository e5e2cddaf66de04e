using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Builds scene objects the way a loaded scene does: fields are filled before Awake, every asset
    /// field that the test does not set gets a fresh asset, and every event an empty event.
    /// </summary>
    public static class SceneBuilder
    {
        public static T Add<T>(params (string field, object value)[] fields) where T : Component
            => Add<T>(new GameObject(typeof(T).Name), fields);

        public static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
        {
            bool active = go.activeSelf;
            go.SetActive(false);
            var component = go.AddComponent<T>();
            foreach (var (field, value) in fields) EngineLoop.SetField(component, field, value);
            FillAssets(component);
            go.SetActive(active);
            return component;
        }

        public static T Asset<T>() where T : ScriptableObject => ScriptableObject.CreateInstance<T>();

        /// <summary>The boot scene's PlayerPrefsRewired after its first frame: it has handed Rewired player 0 to the variable it returns.</summary>
        public static ScriptableObjectArchitecture.PlayerInputActionsVariable BootInput(ScriptableObjectArchitecture.ControllerVariable controller = null)
        {
            var actions = Asset<ScriptableObjectArchitecture.PlayerInputActionsVariable>();
            Add<PlayerPrefsRewired>(("_PlayerInputActionsVariable", actions), ("_ControllerVariable", controller));
            EngineLoop.Step();
            return actions;
        }

        public static void FillAssets(object target)
        {
            for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.GetValue(target) != null) continue;
                    if (typeof(ScriptableObject).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
                        f.SetValue(target, ScriptableObject.CreateInstance(f.FieldType));
                    else if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract
                             || f.FieldType.Namespace == "ScriptableObjectArchitecture" && f.FieldType.Name.EndsWith("Reference"))
                        f.SetValue(target, Activator.CreateInstance(f.FieldType));
                }
        }

        /// <summary>
        /// Opens the settings store where PlayerPrefsController.Start opens it (the game's folder and file name),
        /// wipes it as Saver.DeletePrefs does, and starts again from the empty file, as a first boot does.
        /// </summary>
        public static void StartSettingsStore()
        {
            var boot = new GameObject("Settings");
            boot.SetActive(false);
            var settings = Add<PlayerPrefsController>(boot);
            settings.Start();
            Saver.DeletePrefs();
            settings.Start();
        }

        /// <summary>Starts every test from an empty scene.</summary>
        public static void NewScene() => EngineLoop.Reset();
    }
}
