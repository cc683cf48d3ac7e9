// Plays the game's part: starts the plug-in, saves or loads a slot.
using System.Linq;
using UnityEngine;
using static AtOEndless.AtOEndless;

new GameObject().AddComponent<AtOEndless.Plugin>();
new GameObject().AddComponent<NetworkManager>();
GameManager.Instance.multiplayer = bool.Parse(args[0]);
NetworkManager.Instance.master = bool.Parse(args[1]);
if (args[2] == "save")
{
    activeBlessings = args.Skip(4).ToHashSet();
    SaveManager.SaveGame(int.Parse(args[3]));
}
else
{
    SaveManager.LoadGame(int.Parse(args[3]));
}
System.Console.WriteLine(string.Join(", ", activeBlessings));
