/*
 * The player's data lives in three dictionaries keyed by slot id, kept in step with PlayerPrefs.
 * Every setter, and any server read that changes something, rewrites the whole saved value, and
 * ReadPlayerDataFromPrefs rebuilds the dictionaries from it. Getters hand out copies, so changing
 * a returned list never reaches the stored data. The opponent's data is held apart and never
 * saved, and each ReadOpponentDataFromServer replaces it whole. Readiness flags and events tell
 * listeners when either side's data has been loaded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace soccer
{
    /// <summary>
    /// Holds the player's customization data per slot (equipped item ids, temporary fallbacks and
    /// written texts), saved in the player prefs and sent to the server, and the opponent's data as
    /// the server sends it.
    /// </summary>
    public class PlayerCustomizationDataHolder : Manager<PlayerCustomizationDataHolder>
    {
        /// <summary>
        /// All slots live under this one key as a single string, which SaveToPrefs rewrites whole.
        /// </summary>
        private const string PREFS_KEY = "player_customization_data";

        /// <summary>
        /// One slot's data: its equipped ids and its written texts.
        /// </summary>
        public class CustomizationDataFormats
        {
            /// <summary>
            /// Null in GetAllOpponentDataBySlot for a slot that only has texts.
            /// </summary>
            public List<int> list;
            /// <summary>
            /// Null for a slot that has ids but no texts.
            /// </summary>
            public List<string> writings;
        }

        /// <summary>
        /// Raised at the end of every ReadPlayerDataFromServer, whether or not any slot changed.
        /// </summary>
        public event EventHandler OnNewPlayerDataReceivedFromServer;
        /// <summary>
        /// Raised by ReadPlayerDataFromPrefs only when it is asked to notify.
        /// </summary>
        public event EventHandler OnNewPlayerDataRedFromPP;
        /// <summary>
        /// Raised after each ReadOpponentDataFromServer, even when both arguments are null.
        /// </summary>
        public event EventHandler OnNewOpponentDataReceivedFromServer;

        private readonly Dictionary<int, List<int>> dataLists = new Dictionary<int, List<int>>();
        /// <summary>
        /// Pairs of item id and fallback id; they are saved to the prefs but not sent to the
        /// server.
        /// </summary>
        private readonly Dictionary<int, List<DALTETEC.Core.Tuple<int, int>>> dataFallbacks = new Dictionary<int, List<DALTETEC.Core.Tuple<int, int>>>();
        private readonly Dictionary<int, List<string>> writingLists = new Dictionary<int, List<string>>();

        /// <summary>
        /// The opponent's data, which is never saved.
        /// </summary>
        private readonly Dictionary<int, List<int>> opponentDataLists = new Dictionary<int, List<int>>();
        private readonly Dictionary<int, List<string>> opponentWritingLists = new Dictionary<int, List<string>>();

        private bool playerDataReady;
        private bool opponentDataReady;

        protected override void Awake()
        {
            base.Awake();
            // That read sets playerDataReady to true, so the flag is cleared after it.
            ReadPlayerDataFromPrefs(false);
            // The data is ready once a login or the offline mode reads it, after the balls are set up.
            playerDataReady = false;
        }

        public bool PlayerDataReady()
        {
            return playerDataReady;
        }

        public bool OpponentDataReady()
        {
            return opponentDataReady;
        }

        /// <summary>
        /// A copy of the slot's equipped ids; an empty list for a slot with no data.
        /// </summary>
        public List<int> GetDataList(int slotId)
        {
            List<int> list;
            return dataLists.TryGetValue(slotId, out list) ? new List<int>(list) : new List<int>();
        }

        public List<DALTETEC.Core.Tuple<int, int>> GetDataFallbacks(int slotId)
        {
            List<DALTETEC.Core.Tuple<int, int>> list;
            // Unlike the other player getters, a slot with no fallbacks gives null, not an empty
            // list.
            return dataFallbacks.TryGetValue(slotId, out list) ? new List<DALTETEC.Core.Tuple<int, int>>(list) : null;
        }

        public List<string> GetWritingList(int slotId)
        {
            List<string> list;
            return writingLists.TryGetValue(slotId, out list) ? new List<string>(list) : new List<string>();
        }

        public void SetDataList(int slotId, List<int> equippedItems, List<DALTETEC.Core.Tuple<int, int>> fallbacks)
        {
            // A null list stores an empty one. Null fallbacks remove the slot's stored fallbacks
            // rather than keep the old ones.
            dataLists[slotId] = equippedItems != null ? new List<int>(equippedItems) : new List<int>();
            if (fallbacks != null)
            {
                dataFallbacks[slotId] = new List<DALTETEC.Core.Tuple<int, int>>(fallbacks);
            }
            else
            {
                dataFallbacks.Remove(slotId);
            }
            // Each change is saved at once, which also sets playerDataReady.
            SaveToPrefs();
        }

        /// <summary>
        /// Sets the slot's equipped ids from a comma separated list, such as "12,40".
        /// </summary>
        public void SetDataCSV(int slotId, string csv)
        {
            // Entries that are not whole numbers are skipped, so "12,x,40" gives 12 and 40. The
            // slot's fallbacks are kept.
            dataLists[slotId] = ParseIds(csv);
            SaveToPrefs();
        }

        public void SetWritingList(int slotId, List<string> writings)
        {
            writingLists[slotId] = writings != null ? new List<string>(writings) : new List<string>();
            SaveToPrefs();
        }

        public List<int> GetOpponentDataList(int slotId)
        {
            List<int> list;
            // Opponent getters give null for a slot the server did not send.
            return opponentDataLists.TryGetValue(slotId, out list) ? new List<int>(list) : null;
        }

        public List<string> GetOpponentWritingList(int slotId)
        {
            List<string> list;
            return opponentWritingLists.TryGetValue(slotId, out list) ? new List<string>(list) : null;
        }

        public void SetOpponentDataList(int slotId, List<int> equippedItems)
        {
            // Not saved, and it sets neither opponentDataReady nor the event.
            opponentDataLists[slotId] = equippedItems != null ? new List<int>(equippedItems) : new List<int>();
        }

        /// <summary>
        /// Replaces the opponent's data with what the server sent: per slot, the equipped ids and
        /// the written texts, both comma separated.
        /// </summary>
        public void ReadOpponentDataFromServer(player_customization customization, player_customization backWriting)
        {
            // Cleared first, so slots missing from this message are dropped. A slot id sent twice
            // keeps its last entry.
            opponentDataLists.Clear();
            opponentWritingLists.Clear();
            if (customization != null && customization.equipped_items != null)
            {
                foreach (customization_info info in customization.equipped_items)
                {
                    opponentDataLists[info.slot_id] = ParseIds(info.equipped_items);
                }
            }
            if (backWriting != null && backWriting.equipped_items != null)
            {
                foreach (customization_info info in backWriting.equipped_items)
                {
                    opponentWritingLists[info.slot_id] = ParseWritings(info.equipped_items);
                }
            }
            opponentDataReady = true;
            if (OnNewOpponentDataReceivedFromServer != null)
            {
                OnNewOpponentDataReceivedFromServer(this, EventArgs.Empty);
            }
        }

        public Dictionary<int, CustomizationDataFormats> GetAllOpponentDataBySlot()
        {
            Dictionary<int, CustomizationDataFormats> result = new Dictionary<int, CustomizationDataFormats>();
            foreach (KeyValuePair<int, List<int>> slot in opponentDataLists)
            {
                // A slot with ids gets its texts, or null when it has none.
                result[slot.Key] = new CustomizationDataFormats { list = new List<int>(slot.Value), writings = GetOpponentWritingList(slot.Key) };
            }
            foreach (KeyValuePair<int, List<string>> slot in opponentWritingLists)
            {
                // Slots that have only texts are added afterwards with a null id list.
                if (!result.ContainsKey(slot.Key))
                {
                    result[slot.Key] = new CustomizationDataFormats { writings = new List<string>(slot.Value) };
                }
            }
            return result;
        }

        /// <summary>
        /// The server's copy of the player's data, sent with the session, replaces the saved one
        /// for every slot it holds; with no slots from the server the saved data stays.
        /// </summary>
        public void ReadPlayerDataFromServer(session_state data)
        {
            // Slots the server does not send keep their saved data, and only a message that brings
            // at least one slot rewrites the prefs.
            bool changed = false;
            if (data.player_customization != null && data.player_customization.equipped_items != null)
            {
                foreach (customization_info info in data.player_customization.equipped_items)
                {
                    dataLists[info.slot_id] = ParseIds(info.equipped_items);
                    changed = true;
                }
            }
            if (data.player_back_writing != null && data.player_back_writing.equipped_items != null)
            {
                foreach (customization_info info in data.player_back_writing.equipped_items)
                {
                    writingLists[info.slot_id] = ParseWritings(info.equipped_items);
                    changed = true;
                }
            }
            if (changed)
            {
                SaveToPrefs();
            }
            // Ready is set and the event raised even when nothing changed.
            playerDataReady = true;
            if (OnNewPlayerDataReceivedFromServer != null)
            {
                OnNewPlayerDataReceivedFromServer(this, EventArgs.Empty);
            }
        }

        public void FillInPlayerCustomization(ref player_customization customization)
        {
            // Appends to the caller's list, which must already exist, so calling twice adds every
            // slot twice. Slot 3 holding 12 and 40 becomes slot_id 3 with "12,40".
            foreach (KeyValuePair<int, List<int>> slot in dataLists)
            {
                customization_info info = new customization_info();
                info.slot_id = slot.Key;
                info.equipped_items = JoinIds(slot.Value);
                customization.equipped_items.Add(info);
            }
        }

        public void FillInPlayerBackwriting(ref player_customization backWriting)
        {
            foreach (KeyValuePair<int, List<string>> slot in writingLists)
            {
                customization_info info = new customization_info();
                info.slot_id = slot.Key;
                // ParseWritings splits this string on every comma when it is read back.
                info.equipped_items = string.Join(",", slot.Value.ToArray());
                backWriting.equipped_items.Add(info);
            }
        }

        public void SendPlayerDataToServer()
        {
            // Without a server connection nothing is sent.
            if (ServerConnection.Instance == null)
            {
                return;
            }
            // Sends the ids and texts of each slot in the same comma-joined form as the Fill
            // methods; fallbacks are not sent.
            List<DALTETEC.Core.Tuple<int, string>> equipments = new List<DALTETEC.Core.Tuple<int, string>>();
            foreach (KeyValuePair<int, List<int>> slot in dataLists)
            {
                equipments.Add(new DALTETEC.Core.Tuple<int, string>(slot.Key, JoinIds(slot.Value)));
            }
            List<DALTETEC.Core.Tuple<int, string>> writings = new List<DALTETEC.Core.Tuple<int, string>>();
            foreach (KeyValuePair<int, List<string>> slot in writingLists)
            {
                writings.Add(new DALTETEC.Core.Tuple<int, string>(slot.Key, string.Join(",", slot.Value.ToArray())));
            }
            ServerConnection.Instance.SendAllEquipments(equipments);
            ServerConnection.Instance.SendAllBackWriting(writings);
        }

        /// <summary>
        /// Loads the saved data. Each saved line is one slot: its id, its equipped ids, its
        /// fallbacks as item:fallback pairs and its texts, separated by '|'.
        /// </summary>
        public void ReadPlayerDataFromPrefs(bool notify)
        {
            // Only the player's data is cleared; the opponent's stays.
            dataLists.Clear();
            dataFallbacks.Clear();
            writingLists.Clear();
            string saved = PlayerPrefs.GetString(PREFS_KEY, string.Empty);
            // An empty saved value, and the empty piece after the last newline, split into too few
            // fields and are skipped.
            foreach (string line in saved.Split('\n'))
            {
                string[] parts = line.Split('|');
                int slotId;
                // Example: "3|12,40|12:7|" gives slot 3 the ids 12 and 40, one fallback pair (12,
                // 7) and no texts.
                if (parts.Length < 4 || !int.TryParse(parts[0], out slotId))
                {
                    continue;
                }
                dataLists[slotId] = ParseIds(parts[1]);
                if (parts[2].Length > 0)
                {
                    List<DALTETEC.Core.Tuple<int, int>> fallbacks = new List<DALTETEC.Core.Tuple<int, int>>();
                    foreach (string pair in parts[2].Split(';'))
                    {
                        string[] ids = pair.Split(':');
                        int item, fallback;
                        // A malformed pair is dropped, and the rest of the slot is kept.
                        if (ids.Length == 2 && int.TryParse(ids[0], out item) && int.TryParse(ids[1], out fallback))
                        {
                            fallbacks.Add(new DALTETEC.Core.Tuple<int, int>(item, fallback));
                        }
                    }
                    // An empty fallback field leaves the slot with no entry, so GetDataFallbacks
                    // gives null for it.
                    dataFallbacks[slotId] = fallbacks;
                }
                if (parts[3].Length > 0)
                {
                    // The texts field is Base64 of the UTF-8 comma-joined texts, so a '|', ';' or
                    // newline inside a text cannot break the line.
                    writingLists[slotId] = ParseWritings(Encoding.UTF8.GetString(Convert.FromBase64String(parts[3])));
                }
            }
            // Ready is set even when nothing had been saved.
            playerDataReady = true;
            if (notify && OnNewPlayerDataRedFromPP != null)
            {
                OnNewPlayerDataRedFromPP(this, EventArgs.Empty);
            }
        }

        private void SaveToPrefs()
        {
            // Covers slots with ids or texts, and fallbacks are written only for these slots.
            HashSet<int> slots = new HashSet<int>(dataLists.Keys);
            slots.UnionWith(writingLists.Keys);
            StringBuilder builder = new StringBuilder();
            foreach (int slotId in slots)
            {
                List<int> ids;
                dataLists.TryGetValue(slotId, out ids);
                List<DALTETEC.Core.Tuple<int, int>> fallbacks;
                dataFallbacks.TryGetValue(slotId, out fallbacks);
                List<string> writings;
                writingLists.TryGetValue(slotId, out writings);

                List<string> pairs = new List<string>();
                if (fallbacks != null)
                {
                    foreach (DALTETEC.Core.Tuple<int, int> fallback in fallbacks)
                    {
                        pairs.Add(fallback.First + ":" + fallback.Second);
                    }
                }
                // An empty or missing text list writes an empty field, which reads back as no
                // texts entry for the slot.
                string writingText = writings != null && writings.Count > 0 ? Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Join(",", writings.ToArray()))) : string.Empty;
                builder.Append(slotId).Append('|').Append(ids != null ? JoinIds(ids) : string.Empty).Append('|')
                    .Append(string.Join(";", pairs.ToArray())).Append('|').Append(writingText).Append('\n');
            }
            // Replaces the whole saved value and writes it to storage at once.
            PlayerPrefs.SetString(PREFS_KEY, builder.ToString());
            PlayerPrefs.Save();
            playerDataReady = true;
        }

        private static List<int> ParseIds(string csv)
        {
            List<int> ids = new List<int>();
            // Null or empty input gives an empty list.
            if (string.IsNullOrEmpty(csv))
            {
                return ids;
            }
            foreach (string part in csv.Split(','))
            {
                int id;
                // Spaces around an entry are allowed, so " 12, 40" gives 12 and 40.
                if (int.TryParse(part.Trim(), out id))
                {
                    ids.Add(id);
                }
            }
            return ids;
        }

        private static List<string> ParseWritings(string csv)
        {
            // Keeps empty entries and spaces: "a,,b" gives three texts, the middle one empty.
            return string.IsNullOrEmpty(csv) ? new List<string>() : new List<string>(csv.Split(','));
        }

        private static string JoinIds(List<int> ids)
        {
            // The ids 12 and 40 give "12,40", and an empty list gives an empty string.
            return string.Join(",", ids.ConvertAll(id => id.ToString()).ToArray());
        }
    }
}
