// The start: registers the game's assets and scenes with the Unity stand-in and loads "Main Menu",
// as the Unity player does when the game is launched.
using UnityEngine;

namespace TankMania.Run
{
    public static class Game
    {
        public static void Start()
        {
            Engine.Reset();
            PlayerPrefs.Reload();
            Assets.Create();
            Units.Create();
            Assets.weaponTree = Engine.BuildPrefab(Scenes.WeaponTree);
            Scenes.Register();
            Engine.LoadScene("Main Menu");
            Engine.RunFrames(1);
        }
    }
}
