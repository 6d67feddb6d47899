/*
 * Boots a Player from Player.FindRoot(), then a background thread queues stdin lines while the
 * main loop runs each line through Command, printing any non-empty output, or calls
 * Frames(Player.FrameTime) when no line is waiting. The loop stops on Quit, or once stdin has
 * closed and the queue is empty.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

public static class Program
{
    public static int Main(string[] args)
    {
        Player player = new Player(Player.FindRoot());
        player.Boot();
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (!player.Quit)
        {
            string line;
            if (lines.TryTake(out line))
            {
                string output = player.Command(line);
                if (output.Length > 0) Console.WriteLine(output);
            }
            else if (lines.IsCompleted) break;
            else player.Frames(Player.FrameTime);
        }
        return 0;
    }
}
