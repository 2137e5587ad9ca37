// The start of the player: builds the scene, runs a few frames so every Start has run, then reads
// commands from the console until quit or end of input.
using System;
using System.Text;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public const int StartFrames = 3;

        public static void Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            GameObject root = SceneBuilder.Build();
            var runner = new CommandRunner(root);
            runner.Frames(StartFrames, Console.Out);
            runner.Run(Console.In, Console.Out);
        }
    }
}
