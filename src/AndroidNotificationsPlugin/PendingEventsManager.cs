/*
 * Keeps a list of pending notification events and persists it in PlayerPrefs as JSON records
 * joined by '|'. Init creates the shared instance, which loads the saved list, drops events whose
 * fire time has passed along with any existing next-day reminder, then adds a fresh reminder 24
 * hours ahead. Each later addition rewrites the whole stored string. GetInstance returns null
 * until Init has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AndroidNotificationsPlugin
{
    internal class PendingEventsManager
    {
        public static PendingEventsManager Instance = null;

        List<PendingEvent> PendingEventsList;

        const string PlayerPrefsKey = "PendingEventsManager.Events";

        public static PendingEventsManager GetInstance()
        {
            return Instance;
        }

        public static void Init()
        {
            Debug.Log("PendingEventsManager::Init");
            Instance = new PendingEventsManager();
            Instance.InitInstance();
        }

        void InitInstance()
        {
            PendingEventsList = new List<PendingEvent>();
            LoadPendingEventsFromPrefs();
        }

        void UpdatePlayerPrefs()
        {
            string debugString = string.Join("|", PendingEventsList.Select(i => JsonUtility.ToJson(i)).ToArray());
            // The entire list is serialized and stored on every call, so the saved string always
            // mirrors the in-memory list.
            PlayerPrefs.SetString(PlayerPrefsKey, string.Join("|", PendingEventsList.Select(i => JsonUtility.ToJson(i)).ToArray()));
            Debug.Log("UpdatePlayerPrefs: " + debugString);
        }

        public void LoadPendingEventsFromPrefs()
        {
            if (PlayerPrefs.HasKey(PlayerPrefsKey))
            {
                // Empty segments are skipped, so an empty stored string gives an empty list.
                string[] eventStrings = PlayerPrefs.GetString(PlayerPrefsKey).Split('|').Where(i => i != string.Empty).ToArray();
                PendingEventsList = eventStrings.Select((string i) => JsonUtility.FromJson<PendingEvent>(i)).ToList();
            }
            Debug.Log("LoadPendingEventsFromPrefs: " + PendingEventsList.Count);
            // Fire times are compared as epoch seconds. Clearing every reminder before adding a
            // new one leaves exactly one NextDayReminder after each load.
            PendingEventsList.RemoveAll(x => x.UTCEventFireTime < Utils.EpochTimeFromDateTime(DateTime.UtcNow) || x.EventType == PendingEventType.NextDayReminder);

            AddPendingEvent(new PendingEvent(PendingEventType.NextDayReminder, DateTime.UtcNow + TimeSpan.FromHours(24)));

            UpdatePlayerPrefs();
            Debug.Log("LoadPendingEventsFromPrefs after remove: " + PendingEventsList.Count);
        }

        public void AddPendingEvent(PendingEvent event_item)
        {
            PendingEventsList.Add(event_item);

            UpdatePlayerPrefs();
            Debug.Log("AddPendingEvent eventTime: " + event_item.UTCEventFireTime + " Now: " + Utils.EpochTimeFromDateTime(DateTime.UtcNow));

            // This is negative if the fire time is already past. The value is only logged.
            double timeSeconds = event_item.UTCEventFireTime - Utils.EpochTimeFromDateTime(DateTime.UtcNow);
            TimeSpan span = TimeSpan.FromSeconds(timeSeconds);
            Debug.Log("AddPendingEvent in " + span + " seconds. Type: " + event_item.EventType);
        }

        public List<PendingEvent> GetAllPendingEvents()
        {
            // Returns a copy, so adding or removing items in it leaves the managed list unchanged.
            return new List<PendingEvent>(PendingEventsList);
        }
    }
}
