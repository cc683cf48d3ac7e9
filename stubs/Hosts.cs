// Stand-ins for the game, Unity, Photon PUN and BepInEx.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class MonoBehaviour { public GameObject gameObject; }
    public class GameObject
    {
        public List<MonoBehaviour> components = new List<MonoBehaviour>();
        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            // Only a non-public Awake declared on T is invoked here, at once and without the
            // component being active, whereas Unity calls Awake whatever its access.
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }
    }
    public static class Application { public static string persistentDataPath = Path.GetTempPath(); }
}
namespace Photon.Pun
{
    public class MonoBehaviourPunCallbacks : MonoBehaviour { }
    public class PunRPC : Attribute { }
    public enum RpcTarget { All }
    public class PhotonView : MonoBehaviour
    {
        public static PhotonView Get(MonoBehaviour component) => (PhotonView)component.gameObject.components.Find(other => other is PhotonView);
        /// <summary>
        /// This stub ignores the target and the PunRPC attribute and at once calls any public
        /// method of that name on the same object's components, where PUN sends the call over the
        /// network.
        /// </summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters) =>
            gameObject.components.ForEach(component => component.GetType().GetMethod(methodName)?.Invoke(component, parameters));
    }
}
namespace BepInEx
{
    public class BepInPlugin : Attribute { public BepInPlugin(string GUID, string Name, string Version) { } }
    public class BaseUnityPlugin : MonoBehaviour { protected Logging.ManualLogSource Logger = new Logging.ManualLogSource(); }
}
namespace BepInEx.Logging
{
    public class ManualLogSource { public void LogInfo(object data) => Console.WriteLine(data); }
}
public class GameManager
{
    public static GameManager Instance = new GameManager();
    public bool multiplayer;
    public bool IsMultiplayer() => multiplayer;
}
public class NetworkManager : MonoBehaviour
{
    public static NetworkManager Instance;
    public bool master;
    public bool IsMaster() => master;
    private void Awake()
    {
        gameObject.AddComponent<Photon.Pun.PhotonView>();
        Instance = this;
    }
}
public static class Functions
{
    public static string CompressString(string text)
    {
        MemoryStream memory = new MemoryStream();
        using (StreamWriter writer = new StreamWriter(new GZipStream(memory, CompressionMode.Compress)))
            writer.Write(text);
        return Convert.ToBase64String(memory.ToArray());
    }
    public static string DecompressString(string text) =>
        new StreamReader(new GZipStream(new MemoryStream(Convert.FromBase64String(text)), CompressionMode.Decompress)).ReadToEnd();
}
public static class JsonHelper
{
    public static string ToJson<T>(T[] array) => JsonConvert.SerializeObject(array);
    public static T[] FromJson<T>(string json) => JsonConvert.DeserializeObject<T[]>(json);
}
public class SaveManager
{
    [MethodImpl(MethodImplOptions.NoInlining)] public static void SaveGame(int slot) { }
    [MethodImpl(MethodImplOptions.NoInlining)] public static void LoadGame(int slot) { }
}
