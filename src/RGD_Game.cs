/*
 * Root save record for a whole world. It holds the world name, last-played time, game mode, play
 * time, version number and trader reputation, plus the world data, the notebook, and lists of
 * saved behaviours, floating items, landmarks, quest items, quests and world events. GetObjectData
 * writes each field under a fixed string key. The deserializing constructor walks whatever entries
 * are present and assigns them by key, so a missing key leaves that field untouched and an unknown
 * key is ignored. The base is built with RGDType.World and RGDSortingOrder.First.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

// This is the main save state, the root of the saved world data.
[System.Serializable]
public class RGD_Game : RGD
{
    public string name;
    /// <summary>
    /// The time is stored as a raw tick count (long) rather than a DateTime.
    /// </summary>
    public long lastPlayedDateTicks;
    public GameMode mode;
    public RGD_World world;
    /// <summary>
    /// The lists start empty so a freshly built record can be filled directly, but SetDefaults sets
    /// most of them to null, so readers of a loaded save must allow null.
    /// </summary>
    public List<RGD> behaviours = new List<RGD>();
    public List<RGD_FloatingItem> floatingItems = new List<RGD_FloatingItem>();
    public List<RGD_Landmark> landmarks = new List<RGD_Landmark>();
    public RGD_ResearchTableWorld researchTableWorld;
    public RGD_NoteBook noteBook;
    public int biggestObjectIndex;
    public float timePlayedSeconds;
    public uint versionNumber;
    public List<RGD_QuestItem> landmarkQuestItems = new List<RGD_QuestItem>();
    public List<RGD_Quest> quests = new List<RGD_Quest>();
    public List<RGD_WorldEvent> worldEvents = new List<RGD_WorldEvent>();

    // Trader
    public int traderReputation;

    public RGD_Game() : base(RGDType.World, RGDSortingOrder.First)
    {
    }

    #region SerializationID 0
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("TimePlayedSeconds", timePlayedSeconds);
        // The name field is stored under "WorldName". Every key here must match its case in the
        // reading switch exactly, or the value is silently dropped on load.
        info.AddValue("WorldName", name);
        info.AddValue("LastPlayed", lastPlayedDateTicks);
        info.AddValue("Mode", mode);
        info.AddValue("World", world);
        info.AddValue("Behaviours", behaviours);
        info.AddValue("FloatingItems", floatingItems);
        info.AddValue("Landmarks", landmarks);
        info.AddValue("ResearchTableWorld", researchTableWorld);
        info.AddValue("BiggestObjectIndex", biggestObjectIndex);
        info.AddValue("VersionNumber", versionNumber);
        info.AddValue("LandmarkQuestItems", landmarkQuestItems);
        info.AddValue("Quests", quests);
        info.AddValue("NoteBook", noteBook);
        info.AddValue("WorldEvents", worldEvents);
        info.AddValue("TraderReputation" , traderReputation);
    }

    public RGD_Game(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator info2 = info.GetEnumerator();
        while (info2.MoveNext())
        {
            SerializationEntry current = info2.Current;
            // This local is called name and shadows the field, which is why the WorldName case has
            // to assign this.name explicitly.
            string name = current.Name;
            switch (name)
            {
                case "WorldName":
                    this.name = (string)current.Value;
                    break;
                case "LastPlayed":
                    // Read through Helper.ObjToValue<long> instead of the direct unboxing casts
                    // used for the other entries. A direct cast from object throws
                    // InvalidCastException unless the boxed type matches exactly; for example, a
                    // boxed int cast to long throws.
                    lastPlayedDateTicks = Helper.ObjToValue<long>(current.Value);
                    break;
                case "Mode":
                    mode = (GameMode)current.Value;
                    break;
                case "World":
                    world = (RGD_World)current.Value;
                    break;
                case "Behaviours":
                    // The list is taken as deserialized, so any null entries it contains are kept.
                    behaviours = (List<RGD>)current.Value;
                    break;
                case "FloatingItems":
                    floatingItems = (List<RGD_FloatingItem>)current.Value;
                    break;
                case "Landmarks":
                    landmarks = (List<RGD_Landmark>)current.Value;
                    break;
                case "ResearchTableWorld":
                    researchTableWorld = ((RGD_ResearchTableWorld)current.Value);
                    break;
                case "BiggestObjectIndex":
                    biggestObjectIndex = ((int)current.Value);
                    break;
                case "TimePlayedSeconds":
                    timePlayedSeconds = ((float)current.Value);
                    break;
                case "VersionNumber":
                    versionNumber = ((uint)current.Value);
                    break;
                case "LandmarkQuestItems":
                    landmarkQuestItems = ((List<RGD_QuestItem>)current.Value);
                    break;
                case "Quests":
                    quests = ((List<RGD_Quest>)current.Value);
                    break;
                case "NoteBook":
                    noteBook = ((RGD_NoteBook)current.Value);
                    break;
                case "WorldEvents":
                    worldEvents = ((List<RGD_WorldEvent>)current.Value);
                    break;
                case "TraderReputation":
                    traderReputation = ((int)current.Value);
                    break;
            }
        }
    }
    #endregion SerializationID 0

    /// <summary>
    /// Fallback values for the fields. Lists and nested records become null here, not empty.
    /// </summary>
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        name = "Default name";
        lastPlayedDateTicks = 0;
        world = null;
        behaviours = null;
        floatingItems = null;
        landmarks = null;
        researchTableWorld = null;
        // -1 is the fallback for the biggest object index, distinct from any index of 0 or more.
        biggestObjectIndex = -1;
        mode = GameMode.Normal;
        timePlayedSeconds = 0;
        versionNumber = 0;
        landmarkQuestItems = null;
        quests = null;
        noteBook = null;
        traderReputation = 0;
    }
}
