/*
 * Sends engine logs to standard error and starts the game, then passes console lines to Commands
 * until input ends or the game quits.
 */
using System;
using TankMania.Run;
using UnityEngine;

Engine.Log = Console.Error.WriteLine;
Game.Start();
Console.WriteLine("Tank Mania. Type a command a line (show, click NAME, press KEY [s], hold KEY, hover NAME, mouse N [s], look DX DY, scroll DY, set NAME VALUE, edit OBJECT COMPONENT FIELD VALUE, wait S, quit).");
var commands = new Commands(Console.Out);
string line;
while ((line = Console.ReadLine()) != null && commands.Run(line)) { }
