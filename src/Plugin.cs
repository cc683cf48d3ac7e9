/*
 * Keeps a set of blessing names with each save slot and shares it among players over Photon.
 * Harmony postfixes run after the game saves or loads a slot, open a Base64-encoded side file for
 * that slot, and pass it to a save manager component on the NetworkManager's object. That
 * component binary-serializes a data object whose set is the static activeBlessings set. In
 * multiplayer, the master then broadcasts the set through an RPC so each client replaces its own
 * copy. Loading limits the deserialized types with a custom binder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using BepInEx;
using HarmonyLib;
using Photon.Pun;

namespace AtOEndless
{
    [BepInPlugin("AtOEndless", "AtOEndless", "1.0.0")]
    public class Plugin : BaseUnityPlugin
    {
        private static Plugin instance;
        /// <summary>
        /// Static LogInfo reaches the BepInEx logger through this stored instance, so logging needs
        /// Awake to have run first.
        /// </summary>
        private void Awake()
        {
            instance = this;
            new Harmony("AtOEndless").PatchAll();
        }
        public static void LogInfo(string message) => instance.Logger.LogInfo(message);
    }
    [HarmonyPatch]
    public class AtOEndless
    {
        public static HashSet<string> activeBlessings = new HashSet<string>();
        public static AtOEndlessSaveManager saveManager;
        [HarmonyPostfix, HarmonyPatch(typeof(NetworkManager), "Awake")]
        public static void NetworkManagerAwake(NetworkManager __instance)
        {
            // CreateView has to follow AddComponent, because it looks up the PhotonView for this
            // component's game object.
            saveManager = __instance.gameObject.AddComponent<AtOEndlessSaveManager>();
            saveManager.CreateView();
        }
        [HarmonyPostfix, HarmonyPatch(typeof(SaveManager), "SaveGame")]
        public static void SaveGame(int slot)
        {
            // Runs after the game's own save, and File.Create overwrites any earlier side file for
            // the slot.
            using (CryptoStream cryptoStream = OpenSlot(slot, true))
            {
                saveManager.FillData(new BinaryFormatter(), cryptoStream);
            }
        }
        [HarmonyPostfix, HarmonyPatch(typeof(SaveManager), "LoadGame")]
        public static void LoadGame(int slot)
        {
            using (CryptoStream cryptoStream = OpenSlot(slot, false))
            {
                // A slot without a side file gives null here, which leaves the current blessings
                // untouched.
                if (cryptoStream != null)
                {
                    saveManager.LoadData(cryptoStream);
                }
            }
        }
        public static CryptoStream OpenSlot(int slot, bool save)
        {
            // For slot 3, the path is the persistent data folder plus "/AtOEndless3".
            string path = UnityEngine.Application.persistentDataPath + "/AtOEndless" + slot;
            return save ? new CryptoStream(File.Create(path), new ToBase64Transform(), CryptoStreamMode.Write)
                : File.Exists(path) ? new CryptoStream(File.OpenRead(path), new FromBase64Transform(), CryptoStreamMode.Read) : null;
        }
    }
    [Serializable]
    public class AtOEndlessSaveData
    {
        public HashSet<string> activeBlessings = new HashSet<string>();
        public void FillData()
        {
            Plugin.LogInfo("SET ACTIVE BLESSINGS: "+string.Join(", ", AtOEndless.activeBlessings));
            // Assigns the same set reference rather than a copy, so later changes to the static
            // set also appear in the saved object until it is replaced.
            activeBlessings = AtOEndless.activeBlessings;
        }
        public void LoadData()
        {
            AtOEndless.activeBlessings = activeBlessings;
            Plugin.LogInfo("GET ACTIVE BLESSINGS: " + string.Join(", ", activeBlessings));
        }
    }
    public class AtOEndlessSaveManager : MonoBehaviourPunCallbacks
    {


        private PhotonView photonView;

        public void CreateView()
        {
            this.photonView = PhotonView.Get(this);
        }
        public AtOEndlessSaveData endlessData = new AtOEndlessSaveData();

        public void SendData()
        {
            Plugin.LogInfo("SEND ACTIVE BLESSINGS: "+ string.Join(", ", endlessData.activeBlessings));
            // The set goes out as a compressed JSON array string, and RpcTarget.All includes the
            // sender, so the master also runs SendDataCo.
            this.photonView.RPC("SendDataCo", RpcTarget.All, new object[] {Functions.CompressString(JsonHelper.ToJson(endlessData.activeBlessings.ToArray()))});
        }
        [PunRPC]
        public void SendDataCo(string activeBlessings)
        {
            // Replaces the local set with the received one, then LoadData points the static set at
            // it.
            endlessData.activeBlessings = JsonHelper.FromJson<string>(Functions.DecompressString(activeBlessings)).ToHashSet();
            Plugin.LogInfo("SENDCO ACTIVE BLESSINGS: " + string.Join(", ", endlessData.activeBlessings));
            endlessData.LoadData();
        }

        public void FillData(BinaryFormatter binaryFormatter, CryptoStream cryptoStream)
        {
            endlessData.FillData();
            binaryFormatter.Serialize(cryptoStream, endlessData);
            // Only the master of a multiplayer game broadcasts after writing, which keeps all
            // clients on the master's set.
            if (GameManager.Instance.IsMultiplayer() && NetworkManager.Instance.IsMaster())
            {
                Plugin.LogInfo("SEND DATA FILL");
                SendData();
            }
        }
        public void LoadData(CryptoStream cryptoStream)
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Binder = new SaveDataBinder();
            endlessData = (AtOEndlessSaveData)binaryFormatter.Deserialize(cryptoStream);
            endlessData.LoadData();
            if (GameManager.Instance.IsMultiplayer() && NetworkManager.Instance.IsMaster())
            {
                Plugin.LogInfo("SEND DATA LOAD");
                SendData();
            }
        }

        /// <summary>
        /// Lets only the save data class and the types a HashSet&lt;string&gt; serializes with
        /// (strings, string arrays and the default string comparer) through; any other type throws,
        /// which ends the load.
        /// </summary>
        private sealed class SaveDataBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(AtOEndlessSaveData).FullName)
                {
                    return typeof(AtOEndlessSaveData);
                }
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == typeof(HashSet<string>) || type == typeof(string) || type == typeof(string[]) || type == EqualityComparer<string>.Default.GetType())
                {
                    return type;
                }
                throw new SerializationException("Unexpected type in save data: " + typeName);
            }
        }
    }
}
