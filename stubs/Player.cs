// Stand-in for the Unity player: builds the scene, sends Start, then Update once a frame.
using System;
using System.Threading;
using UnityEngine;

public static class Player
{
    public static void Main(string[] args)
    {
        bool quit = false;
        Application.quitting += delegate { quit = true; };
        Application.platform = RuntimePlatform.Android;
        ClientUpdate client = new GameObject("ClientUpdate").AddComponent<ClientUpdate>();
        client.url = args[0];
        client.savePath = args[1];
        client.Start();
        while (client.enabled && !quit)
        {
            // Esc in a terminal is Android's back button.
            Input.keyDown = !Console.IsInputRedirected && Console.KeyAvailable && Console.ReadKey(true).Key == ConsoleKey.Escape ? KeyCode.Escape : KeyCode.None;
            client.Update();
            if (client.enabled)
            {
                Console.WriteLine(UpdateView.Instance.labelLoading.text);
            }
            Thread.Sleep(100);
        }
    }
}
