/*
 * Keeps three observable collections (recommendations, messages and intelligence events) in step
 * with each batch of NotificationInfo passed to UpdateTable. TypeToRec and TypeToIE map each
 * notification type to at most one live item, so an arriving notification either updates that item
 * or creates one and places it in the collection its type list selects. _TypeToUpdate counts the
 * UpdateTable calls since each type was last seen, and CleanUpOldRecs drops any type whose count
 * passes _ChecksTillCull. Dismissed items are stored as bit flags per BSSID (or "*") in
 * _hiddenRecs, which is kept as JSON in the "HiddenRecs" config attribute, and matching
 * notifications are then suppressed. When a collection would otherwise be empty, a placeholder
 * item fills it.
 */
namespace Zalrevia
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using UIUtils;

    internal partial class RecTable
    {
        /// <summary>
        /// Also holds the NoRecs and NoMsgs placeholders. Entries are added with Add, so each path
        /// checks for an existing key first. UpdateTable and ResetTable lock on this instance.
        /// </summary>
        public Dictionary<NotificationType, RecItem> TypeToRec;
        public Dictionary<NotificationType, IntelEvent> TypeToIE;
        /// <summary>
        /// recColl and notifColl both hold RecItem. The type lists below decide which collection a
        /// type goes to.
        /// </summary>
        public ObservableCollection<RecItem> recColl;
        public ObservableCollection<RecItem> notifColl;

        public ObservableCollection<IntelEvent> ieColl;

        /// <summary>
        /// Counts the UpdateTable calls since each type was created or last updated. It is reset to
        /// 0 on every update and incremented at the start of each call.
        /// </summary>
        private Dictionary<NotificationType, int> _TypeToUpdate;

        /// <summary>
        /// Types whose Connect button was clicked. UpdateTable ignores notifications of these types
        /// until a 15-second delay unblocks them.
        /// </summary>
        private HashSet<NotificationType> _connectingTypes;

        /// <summary>
        /// A type found in none of the three lists still gets a RecItem in TypeToRec, but it is
        /// placed in no collection.
        /// </summary>
        private List<NotificationType> TypesToGoToRecColl = new List<NotificationType>() {
            NotificationType.PortalAccess, 
            NotificationType.HasInternet,
            NotificationType.NonOpenCaptive, 
            NotificationType.TunnlrDeviceReport, 
            NotificationType.NoRecs,
            NotificationType.RefreshStuckConnection, 
            NotificationType.RefreshConnection,
            NotificationType.DDNSecured,
            NotificationType.CopyAuthTokenMessage
        };
        
        private List<NotificationType> TypesToGoToNotifColl = new List<NotificationType>() {
            NotificationType.UpdateAvailable,
            NotificationType.UpdateUnavailable,
            NotificationType.CaptivePortalTyrant,
            NotificationType.NoSecureAvailable, 
            NotificationType.ReconnectCheck,
            NotificationType.NoMsgs
        };

        /// <summary>
        /// UpdateTable sends any type in this list down the IntelEvent path and every other type
        /// down the RecItem path.
        /// </summary>
        private List<NotificationType> TypesToGoToIntelEventsColl = new List<NotificationType>()
        {
            NotificationType.TunnlrSignalEvent, 
            NotificationType.TunnlrActivatedEvent,
            NotificationType.TunnlrConnectingEvent, 
            NotificationType.TunnlrReasertingEvent,
            NotificationType.TunnlrDisableEvent, 
            NotificationType.TunnlrConnectComplete,
            NotificationType.TunnlrReconnectComplete,
            NotificationType.NoIntelEvents
        };

        /// <summary>
        /// stringToFlags maps a BSSID, or "*", to the int values of dismissed types ORed together.
        /// Because the test is a bitwise AND, a type counts as hidden when any of its bits are set
        /// for that key.
        /// </summary>
        public HiddenRecList _hiddenRecs = new HiddenRecList();
        /// <summary>
        /// With 1, a type updated in one call reaches a count of 1 on the next call and 2 on the
        /// call after that. It is culled at the end of that third call.
        /// </summary>
        private int _ChecksTillCull = 1;
        /// <summary>
        /// Starts with empty tables, follows high-contrast changes and loads the dismissed flags
        /// from config.
        /// </summary>
        public RecTable(UIHelper helper)
        {
            TypeToRec = new Dictionary<NotificationType, RecItem>();
            TypeToIE = new Dictionary<NotificationType, IntelEvent>();
            recColl = new ObservableCollection<RecItem>();
            notifColl = new ObservableCollection<RecItem>();
            _TypeToUpdate = new Dictionary<NotificationType, int>();
            _connectingTypes = new HashSet<NotificationType>();
            ieColl = new ObservableCollection<IntelEvent>();
            _helper = helper;
            _helper.HighContrastChanged += _helper_HighContrastChanged;
            RefreshHidden();
        }

        /// <summary>
        /// Only recColl items are switched. Items in notifColl and ieColl keep their contrast
        /// setting.
        /// </summary>
        private void _helper_HighContrastChanged(object sender, bool bOn)
        {
            foreach (var rec in recColl)
                rec.setHighContrast(bOn);
        }

        /// <summary>
        /// Merges one batch of notifications into the tables, culls stale types and then adjusts
        /// the three placeholders. Callers are expected to pass a full batch each time, because any
        /// type that is missing from several batches in a row gets culled.
        /// </summary>
        public void UpdateTable(List<NotificationInfo> recs)
        {
            // Copying the keys first lets the loop below write each counter without enumerating
            // the dictionary it changes.
            List<NotificationType>? keys = new List<NotificationType>(_TypeToUpdate.Keys);
            RecItem rec = null;
            IntelEvent intelEvent = null;
            var hc = _helper.isHighContrast();
            // Replaces the in-memory flags with the config value, so the hidden checks below use
            // whatever was last saved.
            RefreshHidden();
            string bssid = "";
            // Every counter goes up here, and each type present in this batch is set back to 0
            // below. Only absent types keep the increment.
            foreach (NotificationType n in keys)
            {
                _TypeToUpdate[n] += 1;
            }
            lock (TypeToRec)
            {
                foreach (NotificationInfo ni in recs)
                {
                    rec = null;
                    intelEvent = null;
                    // A type that is waiting on a Connect click is skipped, so its removed item is
                    // not recreated right away.
                    if (_connectingTypes.Contains(ni.type))
                        continue;
                    if (TypesToGoToIntelEventsColl.Contains(ni.type))
                    {
                        if (TypeToIE.ContainsKey(ni.type))
                        {
                            intelEvent = TypeToIE[ni.type];
                            if (intelEvent != null)
                            {
                                intelEvent.Update(ni);
                                _TypeToUpdate[ni.type] = 0;
                            }
                        }
                        // The item is null both when the type has no entry and when its stored
                        // value is null.
                        if (intelEvent == null)
                        {
                            IntelEvent newEvent = new IntelEvent(
                                ni,
                                hc);
                            TypeToIE.Add(
                                ni.type,
                                newEvent);
                            ieColl.Add(TypeToIE[ni.type]);
                            _TypeToUpdate.Add(ni.type, 0);
                        }
                        // Puts the event back if it is in TypeToIE but missing from ieColl.
                        if (ieColl.Where(x => x.info.type == ni.type).Count() == 0 && TypesToGoToIntelEventsColl.Contains(ni.type))
                            ieColl.Add(TypeToIE[ni.type]);
                    }
                    else
                    {
                        if (TypeToRec.ContainsKey(ni.type))
                        {
                            rec = TypeToRec[ni.type];
                            if (rec != null)
                            {
                                // Hidden flags are keyed by "*" when there is no access point info
                                // and always for TunnlrDeviceReport; otherwise they are keyed by
                                // the BSSID. The delete handler uses the same rule, so the keys
                                // line up.
                                bssid = "";
                                if (ni.apinfo == null || ni.type == NotificationType.TunnlrDeviceReport)
                                {
                                    bssid = "*";
                                }
                                else
                                {
                                    bssid = ni.apinfo.BSSID;
                                }
                                // A dismissed type that is already shown is removed from its
                                // collection and from TypeToRec here. Its counter stays behind,
                                // keeps rising and is later dropped by CleanUpOldRecs.
                                if (_hiddenRecs != null && _hiddenRecs.stringToFlags != null && _hiddenRecs.stringToFlags.ContainsKey(bssid))
                                {
                                    if ((_hiddenRecs.stringToFlags[bssid] & (int)ni.type) != 0)
                                    {
                                        if (TypesToGoToRecColl.Contains(ni.type))
                                            recColl.Remove(rec);
                                        else if (TypesToGoToNotifColl.Contains(ni.type))
                                            notifColl.Remove(rec);
                                        rec.Cleanup();
                                        TypeToRec.Remove(ni.type);
                                        continue;
                                    }
                                }
                                rec.Update(ni);
                                _TypeToUpdate[ni.type] = 0;
                            }
                        }
                        // No live item exists for this type. A new one is built unless the type is
                        // hidden for this key.
                        if (rec == null)
                        {
                            bssid = "";
                            if (ni.apinfo == null || ni.type == NotificationType.TunnlrDeviceReport)
                            {
                                bssid = "*";
                            }
                            else
                            {
                                bssid = ni.apinfo.BSSID;
                            }
                            if (_hiddenRecs != null && _hiddenRecs.stringToFlags != null && _hiddenRecs.stringToFlags.ContainsKey(bssid))
                            {
                                if ((_hiddenRecs.stringToFlags[bssid] & (int)ni.type) != 0)
                                    continue;
                            }
                            RecItem newrec = new RecItem(
                                _helper,
                                ni,
                                hc);
                            // These handlers let the item report Connect and Delete clicks back to
                            // this table.
                            newrec.RecItemDeleteClicked += Newrec_RecItemDeleteClicked;
                            newrec.RecItemConnectClicked += Newrec_RecItemConnectClicked;
                            TypeToRec.Add(
                                ni.type,
                                newrec);
                            if (TypesToGoToNotifColl.Contains(ni.type))
                            {
                                notifColl.Add(TypeToRec[ni.type]);
                            }
                            else if (TypesToGoToRecColl.Contains(ni.type))
                            {
                                recColl.Add(TypeToRec[ni.type]);
                            }
                            // A dismissed item leaves its counter behind, so the counter is set
                            // rather than added.
                            _TypeToUpdate[ni.type] = 0;
                        }
                        // Re-adds an item that is in TypeToRec but missing from its collection,
                        // unless it is hidden. This also covers an item that was just created.
                        if (recColl.Where(x => x.info.type == ni.type).Count() == 0 && TypesToGoToRecColl.Contains(ni.type))
                        {
                            bssid = "";
                            if (ni.apinfo == null || ni.type == NotificationType.TunnlrDeviceReport)
                            {
                                bssid = "*";
                            }
                            else
                            {
                                bssid = ni.apinfo.BSSID;
                            }
                            if (_hiddenRecs == null || _hiddenRecs.stringToFlags == null || !_hiddenRecs.stringToFlags.ContainsKey(bssid) || (_hiddenRecs.stringToFlags[bssid] & (int)ni.type) == 0)
                            {
                                recColl.Add(TypeToRec[ni.type]);
                            }
                        }
                        else if (notifColl.Where(x => x.info.type == ni.type).Count() == 0 && TypesToGoToNotifColl.Contains(ni.type))
                        {
                            // TunnlrDeviceReport is in the recommendation list, so it never
                            // reaches this branch. Here only a missing apinfo selects "*".
                            bssid = "";
                            if (ni.apinfo == null)
                            {
                                bssid = "*";
                            }
                            else
                            {
                                bssid = ni.apinfo.BSSID;
                            }
                            if (_hiddenRecs == null || _hiddenRecs.stringToFlags == null || !_hiddenRecs.stringToFlags.ContainsKey(bssid) || (_hiddenRecs.stringToFlags[bssid] & (int)ni.type) == 0)
                            {
                                notifColl.Add(TypeToRec[ni.type]);
                            }
                        }
                    }
                }
            }
            // Culling runs after the batch, so the counters reset above protect the types in this
            // batch.
            CleanUpOldRecs();
            // An empty collection gets the NoRecs placeholder. A count above 1 means real items
            // sit beside the placeholder, so it is removed. A count of exactly 1 is left alone.
            // The placeholder gets no counter, so CleanUpOldRecs never culls it.
            if (recColl.Count == 0)
            {
                rec = new RecItem(_helper,
                                  new NotificationInfo(NotificationType.NoRecs,
                                                       Strings.StringDB.RecNoRecs),
                                  hc);
                TypeToRec.Add(rec.info.type, rec);
                recColl.Add(rec);
            }
            else if (recColl.Count > 1)
            {
                if (TypeToRec.ContainsKey(NotificationType.NoRecs))
                {
                    TypeToRec[NotificationType.NoRecs].Cleanup();
                    TypeToRec.Remove(NotificationType.NoRecs);
                    _TypeToUpdate.Remove(NotificationType.NoRecs);
                }
                rec = recColl.Where(x => x.info.type == NotificationType.NoRecs).FirstOrDefault();
                if (rec != null)
                    recColl.Remove(rec);
            }
            // Same placeholder rule for messages. This placeholder is always built with high
            // contrast off.
            if (notifColl.Count == 0)
            {
                rec = new RecItem(_helper,
                                  new NotificationInfo(NotificationType.NoMsgs,
                                                       Strings.StringDB.notificationNoMsgs),
                                  false);
                TypeToRec.Add(rec.info.type, rec);
                notifColl.Add(rec);
            }
            else if (notifColl.Count > 1)
            {
                if (TypeToRec.ContainsKey(NotificationType.NoMsgs))
                {
                    TypeToRec[NotificationType.NoMsgs].Cleanup();
                    TypeToRec.Remove(NotificationType.NoMsgs);
                    _TypeToUpdate.Remove(NotificationType.NoMsgs);
                }
                rec = notifColl.Where(x => x.info.type == NotificationType.NoMsgs).FirstOrDefault();
                if (rec != null)
                    notifColl.Remove(rec);
            }
            // Same rule for intelligence events. IntelEvent has no Cleanup call here, so removing
            // it only drops the references.
            if (ieColl.Count == 0)
            {
                intelEvent = new IntelEvent(
                                  new NotificationInfo(NotificationType.NoIntelEvents,
                                                       Strings.StringDB.notificationNoIntelEvents),
                                  false);
                TypeToIE.Add(intelEvent.info.type, intelEvent);
                ieColl.Add(intelEvent);
            }
            else if (ieColl.Count > 1)
            {
                if (TypeToIE.ContainsKey(NotificationType.NoIntelEvents))
                {
                    TypeToIE.Remove(NotificationType.NoIntelEvents);
                    _TypeToUpdate.Remove(NotificationType.NoIntelEvents);
                }
                intelEvent = ieColl.Where(x => x.info.type == NotificationType.NoIntelEvents).FirstOrDefault();
                if (intelEvent != null)
                    ieColl.Remove(intelEvent);
            }
        }

        /// <summary>
        /// Reads the saved JSON map of key to flags. If no dictionary results, an empty one is
        /// used, so later lookups can rely on stringToFlags being set.
        /// </summary>
        private void RefreshHidden()
        {
            if (_hiddenRecs == null)
                return;
            String s = ServiceHelper.GetConfigAttributeString("HiddenRecs", "");

            _hiddenRecs.stringToFlags = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, int>>(s);

            if (_hiddenRecs.stringToFlags == null)
                _hiddenRecs.stringToFlags = new Dictionary<string, int>();
        }

        /// <summary>
        /// Runs only for items with access point info. It blocks the type, removes the item from
        /// recColl, schedules the unblock and then asks the helper to connect.
        /// </summary>
        private void Newrec_RecItemConnectClicked(object sender, NotificationInfo ni)
        {
            if (ni?.apinfo != null)
            {
                _connectingTypes.Add(ni.type);
                try
                {
                    RecItem? r = sender as RecItem;
                    if (r != null)
                    {
                        // Only an item that is in recColl is removed. Connect clicks on items in
                        // notifColl still block the type and start the connection.
                        if (recColl.Contains(r))
                        {
                            recColl.Remove(r);
                            r.Cleanup();
                            if (TypeToRec.ContainsKey(ni.type))
                                TypeToRec.Remove(ni.type);
                            if (_TypeToUpdate.ContainsKey(ni.type))
                                _TypeToUpdate.Remove(ni.type);
                            StaticLogger.logger.SendInfo("Removed recommendation after Connect clicked: " + ni.notificationStr);
                            // Removing the last recommendation brings back the NoRecs placeholder
                            // right away, rather than waiting for the next UpdateTable.
                            if (recColl.Count == 0)
                            {
                                RecItem rec = new RecItem(_helper,
                                                           new NotificationInfo(NotificationType.NoRecs,
                                                                                Strings.StringDB.RecNoRecs),
                                                           _helper.isHighContrast());
                                TypeToRec.Add(rec.info.type, rec);
                                recColl.Add(rec);
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    StaticLogger.logger.SendError("Exception removing rec after Connect click: " + ex.Message);
                }
                // Not awaited. After 15000 ms the type is unblocked from a thread-pool thread, and
                // later batches can show it again.
                _ = Task.Run(async () =>
                {
                    await Task.Delay(15000);
                    _connectingTypes.Remove(ni.type);
                    StaticLogger.logger.SendInfo("Connect timeout, unblocked type: " + ni.type.ToString());
                });
                _helper.ConnectToApInfo(ni.apinfo);
            }
        }

        /// <summary>
        /// Removes the clicked item from view, records its type as hidden for its key and then
        /// saves the flags.
        /// </summary>
        private void Newrec_RecItemDeleteClicked(object sender, NotificationInfo ni)
        {
            try
            {
                if (ni == null)
                {
                    StaticLogger.logger.SendWarn("Deleted a rec with null ni - shouldn't happen");
                    return;
                }
                RecItem recitem = sender as RecItem;
                // The type list decides which collection the item leaves. Any type not in the
                // message list is removed from recColl.
                if (TypesToGoToNotifColl.Contains((ni).type))
                {
                    notifColl.Remove(recitem);
                }
                else
                    recColl.Remove(recitem);

                // The TypeToRec entry is kept. The next UpdateTable finds the hidden flag and
                // removes the entry there.
                recitem?.Cleanup();

                // The flag is ORed into the key's existing value. For example, a stored 4 and a
                // type value of 8 give 12.
                if (ni.apinfo == null || (ni != null && ni.type == NotificationType.TunnlrDeviceReport))
                {
                    if (_hiddenRecs.stringToFlags != null && _hiddenRecs.stringToFlags.ContainsKey("*"))
                        _hiddenRecs.stringToFlags["*"] = _hiddenRecs.stringToFlags["*"] | (int)ni.type;
                    else if (_hiddenRecs.stringToFlags != null)
                        _hiddenRecs.stringToFlags.Add("*", 0 | (int)ni.type);
                }
                else
                {
                    if (_hiddenRecs.stringToFlags != null && _hiddenRecs.stringToFlags.ContainsKey(ni.apinfo.BSSID))
                        _hiddenRecs.stringToFlags[ni.apinfo.BSSID] = _hiddenRecs.stringToFlags[ni.apinfo.BSSID] | (int)ni.type;
                    else
                        _hiddenRecs.stringToFlags.Add(ni.apinfo.BSSID, 0 | (int)ni.type);
                }
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError("Exception in RecItemDeleteClicked -- " + ex.Message);
            }
            // Runs even when the update above threw, so whatever was recorded is still written
            // out.
            SaveState();
        }

        /// <summary>
        /// Removes every type whose counter is above _ChecksTillCull, along with its item and its
        /// counter. Afterwards it logs when the collection counts and the TypeToRec count disagree.
        /// </summary>
        public void CleanUpOldRecs()
        {
            try
            {
                // ToArray takes a snapshot, so entries can be removed from _TypeToUpdate inside
                // the loop.
                foreach (var keyval in _TypeToUpdate.Where(x => x.Value > _ChecksTillCull).ToArray())
                {
                    StaticLogger.logger.SendInfo("Removing " + keyval.Key.ToString() + " from table. it's been over " + _ChecksTillCull + " checks since an update.");
                    // A type is looked up in TypeToRec first and in TypeToIE only if it is not
                    // there. A counter with no item in either table is just dropped.
                    if (TypeToRec.ContainsKey(keyval.Key))
                    {
                        RecItem rec = TypeToRec[keyval.Key];
                        if (recColl.Contains(rec))
                            recColl.Remove(rec);
                        if (notifColl.Contains(rec))
                            notifColl.Remove(rec);
                        rec.Cleanup();
                        TypeToRec.Remove(keyval.Key);
                    }
                    else if (TypeToIE.ContainsKey(keyval.Key)) {
                        IntelEvent intelEvent = TypeToIE[keyval.Key];
                        if (ieColl.Contains(intelEvent))
                            ieColl.Remove(intelEvent);
                        TypeToIE.Remove(keyval.Key);
                    }
                    _TypeToUpdate.Remove(keyval.Key);
                }
                // The two counts are compared only for the verbose log. Nothing is changed when
                // they differ.
                var recsCount = recColl.Count;
                var notifsCount = notifColl.Count;
                if (recsCount + notifsCount != TypeToRec.Count)
                {
                    StaticLogger.logger.SendVerbose("after cleanup. coll count = " + recsCount + " and dict count = " + TypeToRec.Count);
                }
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError("Exception occurred cleaning up recs - " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the flag map as JSON only when it holds at least one key.
        /// </summary>
        public void SaveState()
        {
            StaticLogger.logger.SendVerbose("in save state");
            if (_hiddenRecs.stringToFlags.Count > 0)
            {
                ServiceHelper.SetConfigAttribute("HiddenRecs", Newtonsoft.Json.JsonConvert.SerializeObject(_hiddenRecs.stringToFlags));
            }
        }

        /// <summary>
        /// Cleans up every RecItem, empties all collections, tables, counters and connect blocks,
        /// and then reloads the hidden flags from config. The next UpdateTable rebuilds everything
        /// from its batch.
        /// </summary>
        public void ResetTable()
        {
            lock (TypeToRec)
            {
                foreach (RecItem r in TypeToRec.Values)
                {
                    r.Cleanup();
                }
                recColl.Clear();
                notifColl.Clear();
                ieColl.Clear();
                TypeToRec.Clear();
                TypeToIE.Clear();
                _TypeToUpdate.Clear();
                _connectingTypes.Clear();
                RefreshHidden();
            }
        }
    }
}
