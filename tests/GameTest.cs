using System;
using System.IO;
using IapExtension;
using Octopus.Android.CMGC;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh, as README says, with a PlayerPrefs file of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        World.Reset();
        CMGCAndroid.paid = false;
        Resources.path = Path.Combine(AppContext.BaseDirectory, "Resources");
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
    }

    public void Dispose()
    {
        File.Delete(PlayerPrefs.path);
    }

    /// <summary>
    /// Loads scene0 from the start screen; the round waits behind the hints panel.
    /// </summary>
    protected static void StartRound()
    {
        Program.Start();
        Do("click StartButton");
    }

    /// <summary>
    /// As a restarted program: a new world, with PlayerPrefs read again from the file.
    /// </summary>
    protected static void Restart()
    {
        World.Reset();
        PlayerPrefs.path = PlayerPrefs.path;
    }

    protected static void SetGems(int gems)
    {
        PlayerPrefs.SetString("IAP_EXT_GEM", new EncryptedData<int>(gems).EncryptedValue);
    }

    protected static void Do(params string[] commands)
    {
        foreach (string command in commands)
            Assert.Null(Program.Do(command));
    }

    protected static GameObject Find(string name, int index = 1)
    {
        return Program.Find(name, index);
    }

    protected static string Text(string name, int index = 1)
    {
        return Find(name, index).GetComponent<UILabel>().text;
    }

    protected static Vector3 Position(string name)
    {
        return Find(name).transform.position;
    }
}
