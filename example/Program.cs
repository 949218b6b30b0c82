using System;
using Bejeweled;
using Bejeweled.impl;
using Bejeweled.Persistence;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The host: creates the app's root object, runs the engine loop and prints what the app shows.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // The tunables are read from the document shipped beside the program, not from the network.
            LocalPlayerSettings.SetTestUserTag(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "Tunables.json"));
            new GameObject("App").AddComponent<BejApp>();
            EngineLoop.Run(1f);

            Console.WriteLine("App initialized: " + App.Instance.IsInitialized);
            Console.WriteLine("Player id: " + GamePersistableManager.PlayerID.StringValue);
            Console.WriteLine("Tunables loaded: " + ServerSideTunablesManager.Instance.HasOnlineData());
        }
    }
}
