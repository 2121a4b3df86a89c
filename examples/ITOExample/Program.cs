using System;
using System.Collections.Generic;
using TrajectoryAlgorithms;

namespace ITOExample
{
    internal class Program
    {
        private static void Main()
        {
            // A 100 x 60 product at (0,0) with a top band 8 wide and a right band 3 wide, and one
            // IC (length 3, width 20) in the top band.
            var product = new ITOAlgorithms.Product(8, 0, 0, 3, 60, 100, new Vector2(0, 0));
            var ICs = new List<ITOAlgorithms.Rect> { new ITOAlgorithms.Rect(new Vector2(40, 2), 3, 20) };

            List<ITOAlgorithms.Line> path = ITOAlgorithms.DJ_ITO(product, ICs, new[] { 0.5, 0.5 }, 1, 0.3, 1, 1, 0.2);

            foreach (ITOAlgorithms.Line line in path)
                Console.WriteLine($"({line.Start.X:0.###}, {line.Start.Y:0.###}) -> ({line.End.X:0.###}, {line.End.Y:0.###})  isStart={line.isStart}  isEnd={line.isEnd}");
        }
    }
}
