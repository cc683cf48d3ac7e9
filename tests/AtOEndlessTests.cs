/*
 * Saves and loads blessings through SaveManager, each test in its own slot, and checks three
 * things: a round trip restores them, a master save in multiplayer leaves an equal but different
 * set, and loading a slot holding another serialized type throws.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;
using static AtOEndless.AtOEndless;

public class AtOEndlessTests
{
    /// <summary>
    /// Runs once before any test, so all tests share the plug-in and the NetworkManager.Instance
    /// that its Awake sets.
    /// </summary>
    static AtOEndlessTests()
    {
        new GameObject().AddComponent<AtOEndless.Plugin>();
        new GameObject().AddComponent<NetworkManager>();
    }
    [Fact]
    public void LoadBringsBackSavedBlessings()
    {
        activeBlessings = new HashSet<string> { "Fire" };
        SaveManager.SaveGame(90);
        activeBlessings.Clear();
        SaveManager.LoadGame(90);
        Assert.Contains("Fire", activeBlessings);
    }
    [Fact]
    public void MasterSaveSendsBlessingsOverRpc()
    {
        GameManager.Instance.multiplayer = NetworkManager.Instance.master = true;
        var blessings = activeBlessings = new HashSet<string> { "Fire" };
        SaveManager.SaveGame(91);
        Assert.NotSame(blessings, activeBlessings);
        Assert.Equal(blessings, activeBlessings);
    }
    [Fact]
    public void LoadRefusesAnotherType()
    {
        using (var cryptoStream = OpenSlot(92, true))
            new BinaryFormatter().Serialize(cryptoStream, new List<string>());
        Assert.Throws<SerializationException>(() => SaveManager.LoadGame(92));
    }
}
