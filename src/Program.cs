using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: registers the scenes, loads 0_loading, and runs the phone (the device stand-in)
/// with commands typed on standard input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        SceneManager.LoadScene("0_loading");
        Engine.EndOfFrame();
        Device.Run(Console.In);
    }
}
