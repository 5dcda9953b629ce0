/*
 * Holds the client's fixed game tables and server-sent ship pricing behind one shared instance
 * that Init creates. Init builds the achievement and loot tables in code, then reloads ship data
 * from an XML file under the persistent data path. Ship data later arrives one ship per call
 * through UpdateShipData, which counts the batch down. When the count reaches zero it adopts the
 * new version, writes the whole set back to the file and raises OnDataLoadDone. Callsign helpers
 * read achievement progress to build descriptions and to decide availability, and achievement
 * updates are relayed to listeners on the main thread through Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections;
using System.IO.IsolatedStorage;
using System.Xml.Linq;

using UnityEngine;

using InternetStructs;

/// <summary>
/// Code normally reaches the instance through GetInstance after Init has run; the public
/// constructor does nothing, so a directly constructed instance has empty achievement, loot and
/// ship tables.
/// </summary>
internal class GameEntryManager
{
    /// <summary>
    /// Stays null until Init runs; each Init call replaces it with a fresh instance, so references
    /// taken earlier keep the old tables.
    /// </summary>
    private static GameEntryManager Instance = null;

    /// <summary>
    /// Version of the ship data now held, either read from the file or adopted when a batch
    /// completes; UpdateShipData ignores any batch older than this.
    /// </summary>
    private uint ShipDataVersion = 0;
    /// <summary>
    /// Version of the batch in progress, or 0 when none is; IsDataLoading reports loading exactly
    /// when this is nonzero.
    /// </summary>
    private uint PendingShipDataVersion = 0;
    /// <summary>
    /// Ships still expected in the current batch; it is set from total_ships_count on the first
    /// call of a batch and decremented once per call.
    /// </summary>
    int ShipsDataPendingCount = 0;

    /// <summary>
    /// Keyed by achievement Id and filled once by InitAchievements; the ids are not contiguous,
    /// since 2, 9, 10, 13, 18, 21 and 24 are absent.
    /// </summary>
    Dictionary<byte, Achievement> AchievementsData = new Dictionary<byte, Achievement>();

    /// <summary>
    /// Ship pricing keyed by ShipId; it is filled from the file at start and then overwritten ship
    /// by ship by UpdateShipData, so ships missing from a new batch keep their old data and are
    /// saved again.
    /// </summary>
    private Dictionary<int, ShipData> ShipsDataDictionary = new Dictionary<int, ShipData>();
    /// <summary>
    /// Resolved once, when the instance is constructed; SaveShipData and LoadShipData both use this
    /// one path.
    /// </summary>
    private string ShipDataFile = Application.persistentDataPath + "/ships_data.xml";

    public GameEntryManager()
    {

    }

    #region Acievements
    public delegate void AchievementUpdate(Achievement achievement);
    /// <summary>
    /// Raised only through AchievementUpdated, which queues the invocation onto the main thread.
    /// </summary>
    public event AchievementUpdate OnAchievementUpdate;
    /// <summary>
    /// Returns the stored entry, or a new Achievement whose Id is 255 when the id is unknown, so
    /// callers detect a miss by checking Id; e.g. GetAchievement(2) gives Id 255 because no
    /// achievement 2 is registered.
    /// </summary>
    public Achievement GetAchievement(byte id)
    {
        Achievement achievement;
        if (AchievementsData.TryGetValue(id, out achievement))
        {
            return achievement;
        }

        return new Achievement { Id = 255 };
    }

    /// <summary>
    /// Returns 0 for an unknown id, so IsCallsignAvailable treats an unregistered achievement as
    /// having made no progress.
    /// </summary>
    public uint GetAchievementProgress(byte id)
    {
        Achievement achievement;
        if (AchievementsData.TryGetValue(id, out achievement))
        {
            return achievement.Progress;
        }

        return 0;
    }

	/// <summary>
	/// Returns the stored localization key, not translated text, and an empty string for an unknown
	/// id.
	/// </summary>
	public string GetAchivementDefaultDescription(byte id)
	{
		Achievement achievement;
		if (AchievementsData.TryGetValue(id, out achievement))
		{
			return achievement.LocalizationDescription;
		}

		return string.Empty;
	}

    /// <summary>
    /// Only notifies listeners; it does not write the passed achievement into AchievementsData. The
    /// null check sits inside the queued action, so subscribers are read when the main thread runs
    /// it, not when this method is called.
    /// </summary>
    public void AchievementUpdated(Achievement achievement)
    {
        Dispatcher.instance.InvokeOnMainThread(() =>
                                               {
                                                   if (OnAchievementUpdate != null)
                                                   {
                                                       OnAchievementUpdate.Invoke(achievement);
                                                   }
                                               });
    }

    /// <summary>
    /// AsEnumerable returns the dictionary itself typed as a sequence, so this is a live view:
    /// later changes to AchievementsData show through, and changing the dictionary during
    /// enumeration throws.
    /// </summary>
    public IEnumerable<KeyValuePair<byte, Achievement>> AchievementsAsEnumerable()
    {
        return AchievementsData.AsEnumerable();
    }

    /// <summary>
    /// Registers the fixed achievement table with Progress and Level at 0. Dictionary.Add throws on
    /// a duplicate key, so this may run only once per instance, and InitInstance runs it on a fresh
    /// one. Each key passed must equal the Id it stores, because every lookup uses the key.
    /// </summary>
    public void InitAchievements()
    {
        {
            var achievement = new Achievement();

            achievement.Id = 0;
            achievement.LocalizationName = "ACH_0_NAME";
            achievement.LocalizationDescription = "ACH_0_DESC";
            achievement.Progress = 0;
            achievement.Level = 0;
            achievement.EndVal = 5;
            achievement.GoldReward = 15;
            achievement.ExpReward = 100;

            AchievementsData.Add(achievement.Id, achievement);
        }

        {
            var achievement = new Achievement();

            achievement.Id = 1;
            achievement.LocalizationName = "ACH_1_NAME";
            achievement.LocalizationDescription = "ACH_1_DESC";
            achievement.Progress = 0;
            achievement.Level = 0;
            achievement.EndVal = 1;
            achievement.GoldReward = 10;
            achievement.ExpReward = 50;

            AchievementsData.Add(achievement.Id, achievement);
        }

        {
            var achievement = new Achievement();

            achievement.Id = 3;
            achievement.LocalizationName = "ACH_3_NAME";
            achievement.LocalizationDescription = "ACH_3_DESC";
            achievement.Progress = 0;
            achievement.Level = 0;
            achievement.EndVal = 15;
            achievement.GoldReward = 10;
            achievement.ExpReward = 50;

            AchievementsData.Add(achievement.Id, achievement);
        }

        // From here on the key is written as a separate literal beside Id, so changing one without
        // the other would make lookups return an entry with a different Id.
        AchievementsData.Add(4, new Achievement
        {
            Id = 4,
            LocalizationName = "ACH_4_NAME",
            LocalizationDescription = "ACH_4_DESC",
            Progress = 0,
            Level = 0,
            EndVal = 1,
            GoldReward = 20,
            ExpReward = 50
        });

        AchievementsData.Add(5, new Achievement
        {
            Id = 5,
            LocalizationName = "ACH_5_NAME",
            LocalizationDescription = "ACH_5_DESC",
            Progress = 0,
            Level = 0,
            EndVal = 1,
            GoldReward = 10,
            ExpReward = 10
        });

        AchievementsData.Add(6, new Achievement
        {
            Id = 6,
            LocalizationName = "ACH_6_NAME",
            LocalizationDescription = "ACH_6_DESC",
            Progress = 0,
            Level = 0,
            EndVal = 1,
            GoldReward = 20,
            ExpReward = 25
        });

        AchievementsData.Add(7, new Achievement
        {
            Id = 7,
            LocalizationName = "ACH_7_NAME",
            LocalizationDescription = "ACH_7_DESC",
            Progress = 0,
            Level = 0,
            EndVal = 1,
            GoldReward = 50,
            ExpReward = 250
        });

        AchievementsData.Add(8, new Achievement
        {
            Id = 8,
            LocalizationName = "ACH_8_NAME",
            LocalizationDescription = "ACH_8_DESC",
            Progress = 0,
            Level = 0,
            EndVal = 5,
            GoldReward = 250,
            ExpReward = 500
        });

        AchievementsData.Add(11, new Achievement
        {
            Id = 11,
            LocalizationName = "ACH_11_NAME",
            LocalizationDescription = "ACH_11_DESC",
            Progress = 0,
            Level = 0,
            EndVal = 10,
            GoldReward = 10,
            ExpReward = 20
        });

        AchievementsData.Add(12, new Achievement
        {
            Id = 12,
            LocalizationName = "ACH_12_NAME",
            LocalizationDescription = "ACH_12_DESC",
            Progress = 0,
            Level = 0,
            EndVal = 10,
            GoldReward = 10,
            ExpReward = 10
        });

        AchievementsData.Add(14, new Achievement
        {
            Id = 14,
            LocalizationName = "ACH_14_NAME",
            LocalizationDescription = "ACH_14_DESC",
            Progress = 0,
            Level = 0,
            EndVal = 5,
            GoldReward = 5,
            ExpReward = 10
        });

        AchievementsData.Add(15, new Achievement
        {
            Id = 15,
            LocalizationName = "ACH_15_NAME",
            LocalizationDescription = "ACH_15_DESC",
            Progress = 0,
            Level = 0,
            EndVal = 5,
            GoldReward = 5,
            ExpReward = 15
        });

        AchievementsData.Add(16, new Achievement
        {
            Id = 16,
            LocalizationName = "ACH_16_NAME",
            LocalizationDescription = "ACH_16_DESC",
            Progress = 0,
            Level = 0,
            EndVal = 500,
            GoldReward = 250,
            ExpReward = 1500
        });

        AchievementsData.Add(17, new Achievement
        {
            Id = 17,
            LocalizationName = "ACH_17_NAME",
            LocalizationDescription = "ACH_17_DESC",
            Progress = 0,
            Level = 0,
            EndVal = 1000,
            GoldReward = 10,
            ExpReward = 15
        });

        AchievementsData.Add(19, new Achievement
        {
            Id = 19,
            LocalizationName = "ACH_19_NAME",
            LocalizationDescription = "ACH_19_DESC",
            Progress = 0,
            Level = 0,
            EndVal = 1,
            GoldReward = 5,
            ExpReward = 5
        });

        AchievementsData.Add(20, new Achievement
        {
            Id = 20,
            LocalizationName = "ACH_20_NAME",
            LocalizationDescription = "ACH_20_DESC",
            Progress = 0,
            Level = 0,
            EndVal = 1,
            GoldReward = 5,
            ExpReward = 50
        });

        AchievementsData.Add(22, new Achievement
        {
            Id = 22,
            LocalizationName = "ACH_22_NAME",
            LocalizationDescription = "ACH_22_DESC",
            Progress = 0,
            Level = 0,
            EndVal = 1,
            GoldReward = 5,
            ExpReward = 25
        });

        AchievementsData.Add(23, new Achievement
        {
            Id = 23,
            LocalizationName = "ACH_23_NAME",
            LocalizationDescription = "ACH_23_DESC",
            Progress = 0,
            Level = 0,
            EndVal = 1,
            GoldReward = 15,
            ExpReward = 50
        });

        // Achievements 25 to 29 are the only entries that set isVisible, all to false, and none of
        // them carries a gold or experience reward.
        AchievementsData.Add(25, new Achievement
        {
            Id = 25,
            LocalizationName = "ACH_25_NAME",
            LocalizationDescription = "ACH_25_DESC",
            Progress = 0,
            Level = 0,
            EndVal = 1,
            GoldReward = 0,
            ExpReward = 0,
            isVisible = false
        });

        AchievementsData.Add(26, new Achievement
        {
            Id = 26,
            LocalizationName = "ACH_26_NAME",
            LocalizationDescription = "ACH_26_DESC",
            Progress = 0,
            Level = 0,
            EndVal = 1,
            GoldReward = 0,
            ExpReward = 0,
            isVisible = false
        });

        AchievementsData.Add(27, new Achievement
        {
            Id = 27,
            LocalizationName = "ACH_27_NAME",
            LocalizationDescription = "ACH_27_DESC",
            Progress = 0,
            Level = 0,
            EndVal = 1,
            GoldReward = 0,
            ExpReward = 0,
            isVisible = false
        });

        AchievementsData.Add(28, new Achievement
        {
            Id = 28,
            LocalizationName = "ACH_28_NAME",
            LocalizationDescription = "ACH_28_DESC",
            Progress = 0,
            Level = 0,
            EndVal = 1,
            GoldReward = 0,
            ExpReward = 0,
            isVisible = false
        });

        AchievementsData.Add(29, new Achievement
        {
            Id = 29,
            LocalizationName = "ACH_29_NAME",
            LocalizationDescription = "ACH_29_DESC",
            Progress = 0,
            Level = 0,
            EndVal = 1,
            GoldReward = 0,
            ExpReward = 0,
            isVisible = false
        });
    }
    #endregion
    #region data
    public delegate void DataLoadDone();
    /// <summary>
    /// Raised on whatever thread delivers the last ship of a batch, after the new version is
    /// adopted and the file is saved; unlike OnAchievementUpdate it is not routed through
    /// Dispatcher.
    /// </summary>
    public event DataLoadDone OnDataLoadDone;

    /// <summary>
    /// True from the first ship of a batch until its last ship arrives.
    /// </summary>
    public bool IsDataLoading()
    {
        return PendingShipDataVersion != 0;
    }

    /// <summary>
    /// Stays 0 if no file was read and no batch has completed.
    /// </summary>
    public uint GetShipDataVersion()
    {
        return ShipDataVersion;
    }

    /// <summary>
    /// Value type, so a price read from ShipModulesPrice is a copy and a change takes effect only
    /// when written back under its module id. Loot holds the id and value pairs that go into the
    /// Loot element of the file.
    /// </summary>
    public struct ModulePrice
    {
        public uint Credits;
        public uint Boost;
        public long DeliveryTime;
        public LootCount[] Loot;
    }

    /// <summary>
    /// Reference type stored as is in ShipsDataDictionary, so GetShipData returns the same object
    /// that UpdateShipData stored and SaveShipData writes.
    /// </summary>
    public class ShipData
    {
        public int ShipId;
        public uint Credits;
        public uint Boost;
        public long DeliveryTime;
        public byte BR;
        /// <summary>
        /// Keyed by module id; SaveShipData writes one module element per entry.
        /// </summary>
        public Dictionary<int, ModulePrice> ShipModulesPrice = new Dictionary<int, ModulePrice>();
    }

    /// <summary>
    /// Takes one ship of a batch per call. The first call made while nothing is pending opens a
    /// batch with this version and count. Every call decrements the count and stores the ship, and
    /// when the count reaches zero the pending version becomes current, the full dictionary is
    /// saved and OnDataLoadDone fires. Example: with the current version at 5, three calls carrying
    /// version 7 and count 3 leave 2, 1, then 0 pending, after which ShipDataVersion is 7.
    /// </summary>
    public void UpdateShipData(ShipData ship_data, int total_ships_count, uint version)
    {
        // An equal version passes, so resending the current version still stores and resaves the
        // ships; only strictly older versions are dropped.
        if (version < ShipDataVersion)
            return;

        // Later calls of the same batch skip this block, so total_ships_count and version are
        // taken from the first call only.
        if (PendingShipDataVersion == 0)
        {
            Debug.Log("GEManager::UpdateShipData start");
            PendingShipDataVersion = version;
            ShipsDataPendingCount = total_ships_count;
        }

        --ShipsDataPendingCount;
        Debug.Log("GEManager::UpdateShipData pending left: " + ShipsDataPendingCount.ToString());

        // Stored before the completion check so that the last ship of the batch is part of the
        // save.
        ShipsDataDictionary[ship_data.ShipId] = ship_data;

        if (ShipsDataPendingCount == 0)
        {
            // The version is adopted before saving so that the file records the new one.
            ShipDataVersion = PendingShipDataVersion;
            PendingShipDataVersion = 0;

            SaveShipData();

            if (OnDataLoadDone != null)
                OnDataLoadDone.Invoke();
        }
    }

    /// <summary>
    /// Returns null for an unknown ship id, because TryGetValue leaves the out value at its default
    /// on a miss.
    /// </summary>
    public ShipData GetShipData(int ship_id)
    {
        ShipData ship_data = null;
        ShipsDataDictionary.TryGetValue(ship_id, out ship_data);
        return ship_data;
    }

    /// <summary>
    /// Rebuilds the whole file from ShipsDataDictionary as a body root holding one Data element
    /// with a Version attribute. Inside it go one ship element per ship, one module element per
    /// module price, and a Loot element holding one entry per loot count. LoadShipData reads this
    /// exact layout back, so element and attribute names must change in both methods together.
    /// </summary>
    private void SaveShipData()
    {
        XElement data = new XElement("Data",new XAttribute("Version", ShipDataVersion));
        foreach(var item in ShipsDataDictionary)
        {
            var ship = new XElement("ship",
                                    new XAttribute("id", item.Value.ShipId),
                                    new XAttribute("Credits", item.Value.Credits),
                                    new XAttribute("Boost", item.Value.Boost),
                                    new XAttribute("DeliveryTime", item.Value.DeliveryTime),
                                    new XAttribute("BR", item.Value.BR));
            foreach (var module in item.Value.ShipModulesPrice)
            {
                var module_price = new XElement("module",
                                                new XAttribute("id", module.Key),
                                                new XAttribute("Credits", module.Value.Credits),
                                                new XAttribute("Boost", module.Value.Boost),
                                                new XAttribute("DeliveryTime", module.Value.DeliveryTime),
                                                new XElement("Loot", module.Value.Loot.Select(l => new XElement("entry",
                                                                                                                     new XAttribute("id", l.id),
                                                                                                                     new XAttribute("value", l.value)))));
                ship.Add(module_price);
            }

            data.Add(ship);
        }

        var xml_document = new XDocument(new XElement("body", data));
        // XDocument.Save replaces any existing file at this path.
        xml_document.Save(ShipDataFile);
    }

    /// <summary>
    /// Parses the layout written by SaveShipData into ShipsDataDictionary and sets ShipDataVersion
    /// from the file. A missing file is logged and still returns true with nothing loaded. Any
    /// other exception, such as a missing attribute or a number that will not parse, is logged and
    /// returns false, and ships parsed before it remain in the dictionary.
    /// </summary>
    private bool LoadShipData()
    {
        Debug.Log("GEM Loading ships data");
        try
        {
            var xml_document = XDocument.Load(ShipDataFile);

            var data = xml_document.Element("body").Element("Data");

            ShipDataVersion = uint.Parse(data.Attribute("Version").Value);

            foreach (var ship in data.Elements("ship"))
            {
                var ship_data = new ShipData();
                ship_data.ShipId = int.Parse(ship.Attribute("id").Value);
                ship_data.Credits = uint.Parse(ship.Attribute("Credits").Value);
                ship_data.Boost = uint.Parse(ship.Attribute("Boost").Value);
                ship_data.DeliveryTime = long.Parse(ship.Attribute("DeliveryTime").Value);
                ship_data.BR = byte.Parse(ship.Attribute("BR").Value);

                foreach (var module in ship.Elements("module"))
                {
                    var price = new ModulePrice();

                    var module_id = int.Parse(module.Attribute("id").Value);
                    price.Credits = uint.Parse(module.Attribute("Credits").Value);
                    price.Boost = uint.Parse(module.Attribute("Boost").Value);
                    price.DeliveryTime = long.Parse(module.Attribute("DeliveryTime").Value);

                    var loot = new List<LootCount>();
                    // SaveShipData writes a Loot element for every module even when it has no
                    // entries; an empty element yields an empty array here, not null.
                    foreach(var l in module.Element("Loot").Elements("entry"))
                    {
                        var loot_count = new LootCount();
                        loot_count.id = byte.Parse(l.Attribute("id").Value);
                        loot_count.value = int.Parse(l.Attribute("value").Value);
                        loot.Add(loot_count);
                    }

                    price.Loot = loot.ToArray();

                    ship_data.ShipModulesPrice[module_id] = price;
                }

                // Indexer assignment, so a ship id repeated in the file replaces the earlier ship
                // instead of throwing.
                ShipsDataDictionary[ship_data.ShipId] = ship_data;
            }

        }
        catch (FileNotFoundException)
        {
            Debug.Log("GEManager: no data file");
        }
        catch(IsolatedStorageException)
        {
            // Handled like FileNotFoundException: it is logged and the method reports success.
            Debug.Log("GEManager: no data file");
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            return false;
        }

        return true;
    }

    #endregion

    public static GameEntryManager GetInstance()
    {
        // Returns null until Init has run.
        return Instance;
    }

    /// <summary>
    /// Must run before anything calls GetInstance; calling it again discards the previous instance
    /// together with its ship and achievement state.
    /// </summary>
    public static void Init()
    {
        Instance = new GameEntryManager();
        Instance.InitInstance();
    }

    /// <summary>
    /// Builds the in-code achievement and loot tables, then loads ship data saved by an earlier
    /// session.
    /// </summary>
    private void InitInstance()
    {
        InitAchievements();
        InitLoot();
        LoadShipData();
    }

    #region Callsigns
	/// <summary>
	/// Valid callsign indexes run from 0 to this count minus 1, and the other callsign methods
	/// treat 0xff as no callsign.
	/// </summary>
	public int GetCallsingsCount()
	{
		return Callsign_Constants.CallsignsItems.Count;
	}

	/// <summary>
	/// 0xff returns the localized CS_NONE text only when return_none_string is set. Without the
	/// flag, 0xff is treated as an ordinary index, so with 255 or fewer callsigns it yields an
	/// empty string, as any index at or past the count does.
	/// </summary>
	public string GetCallsignName(int idx, bool return_none_string = false)
	{
		if (idx == 0xff && return_none_string)
		{
			return LocalizationManager.GetInstance().GetText("CS_NONE");
		}

		if (Callsign_Constants.CallsignsItems.Count > idx)
		{
			// ElementAt picks by position in CallsignsItems, so reordering that collection changes
			// which callsign each index names.
			return LocalizationManager.GetInstance().GetText(Callsign_Constants.CallsignsItems.ElementAt(idx).callsign_localization);
		}

		return string.Empty;
	}

    /// <summary>
    /// 0xff gives an empty string; any other idx must be below the callsign count. The text reuses
    /// the linked achievement's description: it builds the key ACH_{id}_DESC from achivement_id,
    /// localizes it, and fills the {0} placeholder with ach_value. For example, achivement_id 8
    /// with ach_value 5 looks up ACH_8_DESC and puts 5 in place of {0}.
    /// </summary>
    public string GetCallsignDescription(int idx)
	{
		if (idx == 0xff)
		{
			return string.Empty;
		}

		var id = string.Format("ACH_{0}_DESC", Callsign_Constants.CallsignsItems.ElementAt(idx).achivement_id);
		return string.Format(LocalizationManager.GetInstance().GetText(id), Callsign_Constants.CallsignsItems.ElementAt(idx).ach_value);
	}

	/// <summary>
	/// Builds the same text as GetCallsignDescription and appends current progress over the target;
	/// e.g. progress 3 toward ach_value 5 appends " (3/5)". Progress is read through the shared
	/// instance from GetInstance, not from this object.
	/// </summary>
	public string GetCallsignDescriptionWithProgress(int idx)
	{
		if (idx == 0xff)
		{
			return string.Empty;
		}

		var id = string.Format("ACH_{0}_DESC", Callsign_Constants.CallsignsItems.ElementAt(idx).achivement_id);
		var description = string.Format(LocalizationManager.GetInstance().GetText(id), Callsign_Constants.CallsignsItems.ElementAt(idx).ach_value);
		
		description += string.Format(" (" + GameEntryManager.GetInstance().GetAchievementProgress(Callsign_Constants.CallsignsItems.ElementAt(idx).achivement_id) + "/" +
		                             Callsign_Constants.CallsignsItems.ElementAt(idx).ach_value + ")");

		return description;
	}

	/// <summary>
	/// 0xff (no callsign) always counts as available. Any other callsign unlocks once its
	/// achievement's progress reaches ach_value: with ach_value 5, a progress of 5 passes and 4
	/// does not. An unregistered achievement counts as progress 0.
	/// </summary>
	public bool IsCallsignAvailable(byte idx)
	{
		if (idx == 0xff)  //idx == None
			return true;

		var progress = GameEntryManager.GetInstance().GetAchievementProgress(Callsign_Constants.CallsignsItems.ElementAt(idx).achivement_id);
		return progress >= Callsign_Constants.CallsignsItems.ElementAt(idx).ach_value;
	}
	#endregion
    #region Loot
    /// <summary>
    /// Registers loot ids 0 to 22 with Dictionary.Add, so it may run only once per instance. Ids 0
    /// to 3 set no CraftPrice and keep it null; every other recipe lists only lower ids, e.g. id 10
    /// needs one each of 8, 6, 5 and 9. gold_price rises in tiers: 1 for ids 0 to 3, 5 for 4 to 9,
    /// 15 for 10 to 16 and 45 for 17 to 22.
    /// </summary>
    private void InitLoot()
    {
        {
            LootEntry loot = new LootEntry
            {
                id = 0,
                level = 0,
                gold_price = 1,
                name_ls = "LOOT_NAME_0",
                desc_ls = "LOOT_DESC_0",
                sprite_file = "loot0",
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 1,
                level = 0,
                gold_price = 1,
                name_ls = "LOOT_NAME_1",
                desc_ls = "LOOT_DESC_1",
                sprite_file = "loot1",
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 2,
                level = 0,
                gold_price = 1,
                name_ls = "LOOT_NAME_2",
                desc_ls = "LOOT_DESC_2",
                sprite_file = "loot2",
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 3,
                level = 0,
                gold_price = 1,
                name_ls = "LOOT_NAME_3",
                desc_ls = "LOOT_DESC_3",
                sprite_file = "loot3",
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 4,
                level = 1,
                gold_price = 5,
                name_ls = "LOOT_NAME_4",
                desc_ls = "LOOT_DESC_4",
                sprite_file = "loot4",
                CraftPrice = new LootCount[]
                {
                    new LootCount{ id = 0, value = 2},
                    new LootCount{ id = 1, value = 3},
                },
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 5,
                level = 1,
                gold_price = 5,
                name_ls = "LOOT_NAME_5",
                desc_ls = "LOOT_DESC_5",
                sprite_file = "loot5",
                CraftPrice = new LootCount[]
                {
                    new LootCount{ id = 0, value = 1},
                    new LootCount{ id = 2, value = 2},
                    new LootCount{ id = 3, value = 2},
                },
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 6,
                level = 1,
                gold_price = 5,
                name_ls = "LOOT_NAME_6",
                desc_ls = "LOOT_DESC_6",
                sprite_file = "loot6",
                CraftPrice = new LootCount[]
                {
                    new LootCount{ id = 0, value = 2},
                    new LootCount{ id = 3, value = 3},
                },
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 7,
                level = 0,
                gold_price = 5,
                name_ls = "LOOT_NAME_7",
                desc_ls = "LOOT_DESC_7",
                sprite_file = "loot7",
                CraftPrice = new LootCount[]
                {
                    new LootCount{ id = 3, value = 2},
                    new LootCount{ id = 1, value = 3},
                },
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 8,
                level = 1,
                gold_price = 5,
                name_ls = "LOOT_NAME_8",
                desc_ls = "LOOT_DESC_8",
                sprite_file = "loot8",
                CraftPrice = new LootCount[]
                {
                    new LootCount{ id = 0, value = 1},
                    new LootCount{ id = 2, value = 2},
                    new LootCount{ id = 3, value = 2},
                },
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 9,
                level = 2,
                gold_price = 5,
                name_ls = "LOOT_NAME_9",
                desc_ls = "LOOT_DESC_9",
                sprite_file = "loot9",
                CraftPrice = new LootCount[]
                {
                    new LootCount{ id = 0, value = 1},
                    new LootCount{ id = 2, value = 2},
                    new LootCount{ id = 1, value = 2},
                },
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 10,
                level = 3,
                gold_price = 15,
                name_ls = "LOOT_NAME_10",
                desc_ls = "LOOT_DESC_10",
                sprite_file = "loot10",
                CraftPrice = new LootCount[]
                {
                    new LootCount{ id = 8, value = 1},
                    new LootCount{ id = 6, value = 1},
                    new LootCount{ id = 5, value = 1},
                    new LootCount{ id = 9, value = 1},
                },
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 11,
                level = 3,
                gold_price = 15,
                name_ls = "LOOT_NAME_11",
                desc_ls = "LOOT_DESC_11",
                sprite_file = "loot11",
                CraftPrice = new LootCount[]
                {
                    new LootCount{ id = 1, value = 4},
                    new LootCount{ id = 7, value = 1},
                    new LootCount{ id = 2, value = 4},
                    new LootCount{ id = 3, value = 2},
                },
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 12,
                level = 4,
                gold_price = 15,
                name_ls = "LOOT_NAME_12",
                desc_ls = "LOOT_DESC_12",
                sprite_file = "loot12",
                CraftPrice = new LootCount[]
                {
                    new LootCount{ id = 6, value = 1},
                    new LootCount{ id = 7, value = 2},
                    new LootCount{ id = 3, value = 4},
                },
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 13,
                level = 4,
                gold_price = 15,
                name_ls = "LOOT_NAME_13",
                desc_ls = "LOOT_DESC_13",
                sprite_file = "loot13",
                CraftPrice = new LootCount[]
                {
                    new LootCount{ id = 4, value = 2},
                    new LootCount{ id = 7, value = 4},
                    new LootCount{ id = 1, value = 1},
                },
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 14,
                level = 5,
                gold_price = 15,
                name_ls = "LOOT_NAME_14",
                desc_ls = "LOOT_DESC_14",
                sprite_file = "loot14",
                CraftPrice = new LootCount[]
                {
                    new LootCount{ id = 4, value = 1},
                    new LootCount{ id = 6, value = 2},
                    new LootCount{ id = 2, value = 4},
                },
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 15,
                level = 5,
                gold_price = 15,
                name_ls = "LOOT_NAME_15",
                desc_ls = "LOOT_DESC_15",
                sprite_file = "loot15",
                CraftPrice = new LootCount[]
                {
                    new LootCount{ id = 0, value = 2},
                    new LootCount{ id = 4, value = 1},
                    new LootCount{ id = 8, value = 1},
                    new LootCount{ id = 9, value = 2},
                },
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 16,
                level = 5,
                gold_price = 15,
                name_ls = "LOOT_NAME_16",
                desc_ls = "LOOT_DESC_16",
                sprite_file = "loot16",
                CraftPrice = new LootCount[]
                {
                    new LootCount{ id = 6, value = 1},
                    new LootCount{ id = 8, value = 2},
                    new LootCount{ id = 9, value = 1},
                },
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 17,
                level = 6,
                gold_price = 45,
                name_ls = "LOOT_NAME_17",
                desc_ls = "LOOT_DESC_17",
                sprite_file = "loot17",
                CraftPrice = new LootCount[]
                {
                    new LootCount{ id = 10, value = 1},
                    new LootCount{ id = 9, value = 2},
                    new LootCount{ id = 6, value = 8},
                },
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 18,
                level = 7,
                gold_price = 45,
                name_ls = "LOOT_NAME_18",
                desc_ls = "LOOT_DESC_18",
                sprite_file = "loot18",
                CraftPrice = new LootCount[]
                {
                    new LootCount{ id = 11, value = 1},
                    new LootCount{ id = 2, value = 4},
                    new LootCount{ id = 15, value = 2},
                },
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 19,
                level = 7,
                gold_price = 45,
                name_ls = "LOOT_NAME_19",
                desc_ls = "LOOT_DESC_19",
                sprite_file = "loot19",
                CraftPrice = new LootCount[]
                {
                    new LootCount{ id = 10, value = 1},
                    new LootCount{ id = 5, value = 3},
                    new LootCount{ id = 3, value = 8},
                    new LootCount{ id = 2, value = 8},
                },
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 20,
                level = 8,
                gold_price = 45,
                name_ls = "LOOT_NAME_20",
                desc_ls = "LOOT_DESC_20",
                sprite_file = "loot20",
                CraftPrice = new LootCount[]
                {
                    new LootCount{ id = 10, value = 1},
                    new LootCount{ id = 3, value = 4},
                    new LootCount{ id = 8, value = 2},
                    new LootCount{ id = 16, value = 1},
                },
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 21,
                level = 8,
                gold_price = 45,
                name_ls = "LOOT_NAME_21",
                desc_ls = "LOOT_DESC_21",
                sprite_file = "loot21",
                CraftPrice = new LootCount[]
                {
                    new LootCount{ id = 14, value = 1},
                    new LootCount{ id = 11, value = 1},
                    new LootCount{ id = 12, value = 1},
                    new LootCount{ id = 8, value = 2},
                },
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }

        {
            LootEntry loot = new LootEntry
            {
                id = 22,
                level = 8,
                gold_price = 45,
                name_ls = "LOOT_NAME_22",
                desc_ls = "LOOT_DESC_22",
                sprite_file = "loot22",
                CraftPrice = new LootCount[]
                {
                    new LootCount{ id = 13, value = 2},
                    new LootCount{ id = 11, value = 1},
                    new LootCount{ id = 3, value = 8},
                },
                type = LootEntry.Type.Loot
            };
            this.LootData.Add(loot.id, loot);
        }
    }

    /// <summary>
    /// Although it is declared after InitLoot, a field initializer creates it when the instance is
    /// constructed, before InitInstance fills it. It is public and writable, so other code can
    /// change the table directly.
    /// </summary>
    public Dictionary<byte, LootEntry> LootData = new Dictionary<byte, LootEntry>();
    #endregion
}
