using System;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Engine.Reset();
            Engine.Step(1);
            Console.WriteLine("frames: " + Time.frameCount);
            return 0;
        }
    }
}
