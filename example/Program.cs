using System;
using System.Globalization;
using UnityEngine;

// Plays the scene with the commands typed on standard input, one a line, until the input ends.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Scene scene = new Scene();
scene.Frames(1);
Console.WriteLine(scene.Show());
for (string command; PlayerLoop.running && (command = Console.ReadLine()) != null;)
    Console.WriteLine(scene.Run(command));
