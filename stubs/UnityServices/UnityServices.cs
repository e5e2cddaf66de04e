// Stand-in for Unity Gaming Services Core and Analytics: initialisation completes locally at once, and recorded events stay in memory; nothing is sent.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState { Uninitialized, Initializing, Initialized }

    public static class UnityServices
    {
        static UnityServices() { EngineLoop.ResetHook += () => State = ServicesInitializationState.Uninitialized; }

        public static ServicesInitializationState State { get; private set; }

        public static Task InitializeAsync()
        {
            State = ServicesInitializationState.Initialized;
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Analytics
{
    using Unity.Services.Core;

    public abstract class Event
    {
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        protected Event(string name) { Name = name; }

        public string Name { get; }
        public IReadOnlyDictionary<string, object> Parameters => m_Parameters;

        protected void SetParameter(string key, object value) => m_Parameters[key] = value;
    }

    public class CustomEvent : Event
    {
        public CustomEvent(string name) : base(name) { }
        public void Add(string key, object value) => SetParameter(key, value);
    }

    public sealed class AnalyticsService
    {
        public static AnalyticsService Instance { get; } = new AnalyticsService();

        readonly List<Event> m_Recorded = new List<Event>();

        AnalyticsService() { EngineLoop.ResetHook += () => { m_Recorded.Clear(); m_Collecting = false; }; }

        bool m_Collecting;

        // Host side: what the game recorded while collection was on.
        public IReadOnlyList<Event> RecordedEvents => m_Recorded;

        public void StartDataCollection() { RequireServices(); m_Collecting = true; }

        /// <summary>Events recorded before data collection starts are dropped, as the service does without consent.</summary>
        public void RecordEvent(Event e)
        {
            RequireServices();
            if (!m_Collecting) return;
            m_Recorded.Add(e);
        }

        /// <summary>
        /// Flush has an empty body, whereas the real service uploads buffered events; here they
        /// stay in RecordedEvents until EngineLoop.ResetHook clears them.
        /// </summary>
        public void Flush() { }

        static void RequireServices()
        {
            if (UnityServices.State != ServicesInitializationState.Initialized)
                throw new InvalidOperationException("Unity Services are not initialized; call UnityServices.InitializeAsync() first.");
        }
    }
}
