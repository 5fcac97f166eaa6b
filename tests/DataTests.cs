using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Lib.RapidSheetData.Examples;
using UnityEngine;
using Xunit;

public class DataTests
{
    /// <summary>
    /// Two SaveData values match when every public field serializes the same; properties are not
    /// compared, since the JsonUtility stub drops them.
    /// </summary>
    static string Json(SaveData data) => JsonUtility.ToJson(data);

    static string SaveFile() => Path.Combine(Application.persistentDataPath, "data.json");

    static SaveData RunLoadGameData3()
    {
        // Cleared first, so that a value left by an earlier load cannot make the returned result
        // pass.
        AchievementManager.saveData = null;
        new GameObject("Host").AddComponent<VisualizerScript>().StartCoroutine(new DataSaveManager().LoadGameData3());
        // The loader is expected to finish within this one frame and leave its result in the
        // static AchievementManager.saveData.
        EngineLoop.Frame();
        return AchievementManager.saveData;
    }

    // Fills each property, private setters too, as the sheet library does.
    static T Record<T>(Func<string, Type, object> value) where T : new()
    {
        // Boxed once, so that if T were a struct, every SetValue would write into the same boxed
        // copy that is returned.
        object record = new T();
        foreach (var property in typeof(T).GetProperties())
        {
            // The value function must give an object of the property's own type, or SetValue
            // throws ArgumentException.
            property.SetValue(record, value(property.Name, property.PropertyType));
        }
        return (T)record;
    }

    // Mono 8-bit PCM at 100 Hz: the clip lasts samples / 100 seconds.
    static byte[] Wav(int samples)
    {
        var stream = new MemoryStream();
        var w = new BinaryWriter(stream);
        w.Write(Encoding.ASCII.GetBytes("RIFF"));
        // The RIFF size counts what follows this field: 4 bytes of WAVE, 24 of fmt chunk and 8 of
        // data header make 36, plus one byte per sample.
        w.Write(36 + samples);
        w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
        w.Write(16);
        // Format 1 is PCM; then come 1 channel, 100 samples per second, a byte rate of 100 (100 ×
        // 1 channel × 1 byte) and a block of 1 byte.
        w.Write((short)1);
        w.Write((short)1);
        w.Write(100);
        w.Write(100);
        w.Write((short)1);
        // The WWW stub reads channels, rate and bits at offsets 22, 24 and 34 and divides the data
        // size by 1 × 8 / 8 = 1, so Wav(250) gives 250 samples, which is 2.5 seconds at 100 Hz.
        w.Write((short)8);
        w.Write(Encoding.ASCII.GetBytes("data"));
        w.Write(samples);
        w.Write(new byte[samples]);
        return stream.ToArray();
    }

    static void ReadTable(string csv)
    {
        Game.Folder();
        File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "datatable.csv"), csv);
        IEnumerator read = ExcelReader.readExcelFile();
        // The loop ignores whatever the coroutine yields, so readExcelFile runs to its end at
        // once, with no frames between steps.
        while (read.MoveNext())
        {
        }
    }

    [Fact]
    public void SavedProgressLoadsBackThroughEachLoader()
    {
        Game.Folder();
        EngineLoop.Reset();
        var save = new SaveData { MaxLevel = 12, PlayCount = 4, unlockScoreN = true, pointPlayN = 37, unlockBoostN2InAGame = true };
        // Writing to index 2 needs a new SaveData to start with a StageScore of at least three
        // entries.
        save.StageScore[2] = 150;
        var manager = new DataSaveManager();
        manager.SaveGameData(save);

        Assert.True(File.Exists(SaveFile()));
        Assert.Equal(Json(save), Json(manager.LoadGameData()));
        Assert.Equal(Json(save), Json(manager.LoadGameData2()));
        Assert.Equal(Json(save), Json(RunLoadGameData3()));
    }

    [Fact]
    public void MissingOrEmptySaveLoadsFreshDefaultsAndResetWritesThemWhereTheLoadersRead()
    {
        Game.Folder();
        EngineLoop.Reset();
        var manager = new DataSaveManager();
        string fresh = Json(new SaveData());

        SaveData loaded = manager.LoadGameData();
        Assert.True(loaded.unlockDefault);
        Assert.Equal(fresh, Json(loaded));
        Assert.Equal(fresh, Json(manager.LoadGameData2()));
        Assert.Equal(fresh, Json(RunLoadGameData3()));
        // An empty save file must also load as defaults; this case is checked on LoadGameData2
        // alone.
        File.WriteAllText(SaveFile(), "");
        Assert.Equal(fresh, Json(manager.LoadGameData2()));

        // A non-default save is written first, so the last check passes only if ResetSaveData
        // overwrote it, not merely because no file existed.
        manager.SaveGameData(new SaveData { MaxLevel = 9 });
        manager.ResetSaveData();
        Assert.Equal(fresh, Json(manager.LoadGameData()));
    }

    [Fact]
    public void LoadDataReadsThroughWwwOnlyOnAndroid()
    {
        Game.Folder();
        EngineLoop.Reset();
        var achievements = new GameObject("Achievement").AddComponent<AchievementManager>();
        File.WriteAllText(SaveFile(), "");

        // With the platform set to Android, the empty save file must still come back as fresh
        // defaults.
        Application.platform = RuntimePlatform.Android;
        Assert.Equal(Json(new SaveData()), Json(achievements.LoadData()));
    }

    [Fact]
    public void ReadDataGivesOnlyTheCategoryBlockRows()
    {
        // A block starts at a row holding the category name and ends at a ",," row; the rows
        // between are key,value pairs, and values stay strings, so adTermN gives "3".
        ReadTable("Game,,\nadTermN,3\noneWayTimeN,5\n,,\nMusic,,\n1,song1.wav\n,,\n");

        Hashtable game = new ExcelReader().readData("Game");
        Hashtable music = new ExcelReader().readData("Music");

        Assert.Equal(2, game.Count);
        Assert.Equal("3", game["adTermN"]);
        Assert.Equal("5", game["oneWayTimeN"]);
        Assert.Single(music);
        Assert.Equal("song1.wav", music["1"]);
    }

    [Fact]
    public void RowWithoutCommaOrRepeatedKeyIsLoggedAndThrown()
    {
        // The logged exception names are read from this writer; the finally block puts the old
        // writer back, so later tests do not write into it.
        var log = new StringWriter();
        TextWriter old = Console.Error;
        Console.SetError(log);
        try
        {
            // adTermN has no comma and so no value column, for which IndexOutOfRangeException is
            // expected; key 1 appears twice in Music, for which ArgumentException is expected, as
            // Hashtable.Add raises for a repeated key.
            ReadTable("Game,,\nadTermN\n,,\nMusic,,\n1,a.wav\n1,b.wav\n,,\n");
            Assert.Throws<IndexOutOfRangeException>(() => new ExcelReader().readData("Game"));
            Assert.Contains("IndexOutOfRangeException", log.ToString());
            Assert.Throws<ArgumentException>(() => new ExcelReader().readData("Music"));
            Assert.Contains("ArgumentException", log.ToString());
        }
        finally
        {
            Console.SetError(old);
        }
    }

    [Fact]
    public void LoadedSongsPlayByThemeOnTheVisualizedSource()
    {
        Game.Folder();
        EngineLoop.Reset();
        Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "bgm"));
        File.WriteAllBytes(Path.Combine(Application.streamingAssetsPath, "bgm", "calm.wav"), Wav(100));
        File.WriteAllBytes(Path.Combine(Application.streamingAssetsPath, "bgm", "fast.wav"), Wav(250));
        var songs = new List<MusicData>
        {
            Record<MusicData>((name, type) => name == "ThemeID" ? 1 : name == "FileName" ? "calm.wav" : name),
            Record<MusicData>((name, type) => name == "ThemeID" ? 2 : name == "FileName" ? "fast.wav" : name),
        };
        var holder = new GameObject("Music");
        AudioSource source = holder.AddComponent<AudioSource>();
        var music = holder.AddComponent<MusicManager>();
        music.Visualizer = new GameObject("Visualizer").AddComponent<VisualizerScript>();
        EngineLoop.Frame();

        music.StartCoroutine(music.LoadMusicFiles(songs));
        // The load must not finish on the call that starts it; the test then allows three frames
        // for the two files.
        Assert.False(music.MusicLoad);
        for (int i = 0; i < 3; i++)
        {
            EngineLoop.Frame();
        }
        Assert.True(music.MusicLoad);

        // Theme 2 is fast.wav, so the clip is named fast (the WWW stub names a clip after its file
        // name without extension) and lasts 250 / 100 = 2.5 seconds.
        music.setMusic("2");
        music.Play();
        Assert.Equal("fast", source.clip.name);
        Assert.Equal(2.5f, source.clip.length);
        Assert.True(source.isPlaying);
        Assert.Same(source, music.Visualizer.m_audioSource);
        music.pause();
        Assert.False(source.isPlaying);
        music.unpause();
        Assert.True(source.isPlaying);
        music.Stop();
        Assert.False(source.isPlaying);
        Assert.Null(source.clip);
    }

    [Fact]
    public void SheetRecordsListEachValue()
    {
        int next = 0;
        // One counter runs across all six records, so each number property gets a different value:
        // an int takes the next count, and a float the next count plus 0.5 (after 2 comes 3.5).
        Func<string, Type, object> value = (name, type) =>
            type == typeof(int) ? ++next : type == typeof(float) ? ++next + 0.5f : type == typeof(bool) ? true : (object)(name + "Value");
        object[] records =
        {
            Record<AchievementData>(value), Record<GameData>(value), Record<MusicData>(value),
            Record<GameDOB>(value), Record<LevelDOB>(value), Record<ItemDOB>(value),
        };

        foreach (object record in records)
        {
            string text = record.ToString();
            foreach (var property in record.GetType().GetProperties())
            {
                // Each property must appear in ToString as its name and a colon in bold tags, a
                // space, its value and a newline.
                Assert.Contains(string.Format("<b>{0}:</b> {1}\n", property.Name, property.GetValue(record)), text);
            }
        }
    }

    [Fact]
    public void ListToStringJoinsWithNullsAndHandlesNullOrEmpty()
    {
        Assert.Equal("a, null, c", ExampleRSDUtils.ListToString(new List<string> { "a", null, "c" }));
        Assert.Equal("a, null, c", ExampleRSDUtils.ListToString(new[] { "a", null, "c" }));
        // The casts give null a type, so the compiler can pick the list or array overload; a null
        // collection prints null, while an empty one prints nothing.
        Assert.Equal("null", ExampleRSDUtils.ListToString((List<int>)null));
        Assert.Equal("null", ExampleRSDUtils.ListToString((int[])null));
        Assert.Equal("", ExampleRSDUtils.ListToString(new List<int>()));
        Assert.Equal("", ExampleRSDUtils.ListToString(new int[0]));
    }
}
