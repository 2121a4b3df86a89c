/*
 * Xunit tests that fix a 60 by 100 product at the origin and a single set of dispense parameters,
 * vary only the band widths and ICs, run DJ_ITO and compare the returned lines. AssertPath checks
 * every segment, AssertRows only each segment's starting Y, and AssertLine one chosen segment.
 * Values are compared to three decimals.
 */
using System.Collections.Generic;
using System.Linq;
using TrajectoryAlgorithms;
using Xunit;
using static TrajectoryAlgorithms.ITOAlgorithms;

namespace TrajectoryAlgorithms.Tests
{
    public class ITOAlgorithmsTests
    {
        // Product Length 60, Width 100 at (0,0); ITO_UP_DOWN {0.5, 0.5}, ITO_LR 1, IC_UD 0.3,
        // IC_LR 1, glueWidth 1, glueBias 0.2.
        private static List<Line> Plan(double top, double bottom, double left, double right, params Rect[] ICs)
        {
            // Band widths go in the order top, bottom, left, right, which is also the order of
            // Plan's own parameters.
            var product = new Product(top, bottom, left, right, 60, 100, new Vector2(0, 0));
            return ITOAlgorithms.DJ_ITO(product, ICs.ToList(), new[] { 0.5, 0.5 }, 1, 0.3, 1, 1, 0.2);
        }

        /// <summary>
        /// In the expected paths the point is the IC's smallest X and Y, with length along Y and
        /// width along X: IC(40, 2, 3, 20) spans X 40 to 60 and Y 2 to 5.
        /// </summary>
        private static Rect IC(double x, double y, double length, double width) => new Rect(new Vector2(x, y), length, width);

        private static void AssertPath(List<Line> path, params (double x1, double y1, double x2, double y2, bool isStart, bool isEnd)[] expected)
        {
            // The count is checked first, so a short path fails here and not with an index error
            // in the loop.
            Assert.Equal(expected.Length, path.Count);
            for (int i = 0; i < expected.Length; i++)
                AssertLine(expected[i], path[i]);
        }

        private static void AssertLine((double x1, double y1, double x2, double y2, bool isStart, bool isEnd) expected, Line line)
        {
            // The precision overload rounds both values to three decimals, so an expected 1.167
            // matches 7/6.
            Assert.Equal(expected.x1, line.Start.X, 3);
            Assert.Equal(expected.y1, line.Start.Y, 3);
            Assert.Equal(expected.x2, line.End.X, 3);
            Assert.Equal(expected.y2, line.End.Y, 3);
            Assert.Equal(expected.isStart, line.isStart);
            Assert.Equal(expected.isEnd, line.isEnd);
        }

        private static void AssertRows(List<Line> path, params double[] rows)
        {
            // Only Start.Y is compared, so rows run in either direction pass alike.
            Assert.Equal(rows.Length, path.Count);
            for (int i = 0; i < rows.Length; i++)
                Assert.Equal(rows[i], path[i].Start.Y, 3);
        }

        [Fact]
        public void TopBand_ZigzagsAcrossTheBandAndSplitsTheRowThroughTheIC()
        {
            // Rows are at 0.5, 1.7, 3.5, 5.3 and then three to 7.5. The row at 3.5 runs through
            // the IC's centre (2 + 3/2) and is cut at 39 and 61. The first piece ends with isEnd
            // and the second starts with isStart.
            AssertPath(Plan(8, 0, 0, 0, IC(40, 2, 3, 20)),
                (1, 0.5, 99, 0.5, true, false),
                (99, 1.7, 1, 1.7, false, false),
                (1, 3.5, 39, 3.5, false, true),
                (61, 3.5, 99, 3.5, true, false),
                (99, 5.3, 1, 5.3, false, false),
                (1, 6.033, 99, 6.033, false, false),
                (99, 6.767, 1, 6.767, false, false),
                (1, 7.5, 99, 7.5, false, true));
        }

        [Fact]
        public void BottomBand_IsPlannedAsATopBandAndTurnedBackIntoTheProductFrame()
        {
            // Each value mirrors the top-band case: Y becomes 60 - Y and X becomes 100 - X, so 0.5
            // becomes 59.5, 3.5 becomes 56.5, and the IC at Y 55 to 58 mirrors Y 2 to 5.
            AssertPath(Plan(0, 8, 0, 0, IC(40, 55, 3, 20)),
                (99, 59.5, 1, 59.5, true, false),
                (1, 58.3, 99, 58.3, false, false),
                (99, 56.5, 61, 56.5, false, true),
                (39, 56.5, 1, 56.5, true, false),
                (1, 54.7, 99, 54.7, false, false),
                (99, 53.967, 1, 53.967, false, false),
                (1, 53.233, 99, 53.233, false, false),
                (99, 52.5, 1, 52.5, false, true));
        }

        [Fact]
        public void OppositeBands_ArePlannedOneAfterTheOther_TopThenBottom()
        {
            // Each band gets its own isStart and isEnd. The bottom band starts at 99, mirroring
            // the top band's start at 1.
            AssertPath(Plan(3, 3, 0, 0),
                (1, 0.5, 99, 0.5, true, false),
                (99, 1.167, 1, 1.167, false, false),
                (1, 1.833, 99, 1.833, false, false),
                (99, 2.5, 1, 2.5, false, true),
                (99, 59.5, 1, 59.5, true, false),
                (1, 58.833, 99, 58.833, false, false),
                (99, 58.167, 1, 58.167, false, false),
                (1, 57.5, 99, 57.5, false, true));
        }

        [Fact]
        public void AdjacentBands_TopAndRight_AreCoatedInRingsInsetBandByBand()
        {
            // Within a ring each End is the next line's Start. The right pass at 99.5 is 0.5
            // inside the width of 100, and each ring moves inward by 2/3.
            AssertPath(Plan(3, 0, 0, 3),
                (1, 0.5, 99.5, 0.5, true, false),
                (99.5, 0.5, 99.5, 59, false, false),
                (98.833, 59, 98.833, 1.167, false, false),
                (98.833, 1.167, 1, 1.167, false, false),
                (1, 1.833, 98.167, 1.833, false, false),
                (98.167, 1.833, 98.167, 59, false, false),
                (97.5, 59, 97.5, 2.5, false, false),
                (97.5, 2.5, 1, 2.5, false, true));
        }

        [Fact]
        public void AdjacentBands_TopAndLeft_AreTurnedForTheRingsAndComeBackInTheProductFrame()
        {
            // Here the pass is at 0.5 from the left edge, mirroring the 99.5 of the right-band
            // case.
            AssertPath(Plan(3, 0, 3, 0),
                (0.5, 59, 0.5, 0.5, true, false),
                (0.5, 0.5, 99, 0.5, false, false),
                (99, 1.167, 1.167, 1.167, false, false),
                (1.167, 1.167, 1.167, 59, false, false),
                (1.833, 59, 1.833, 1.833, false, false),
                (1.833, 1.833, 99, 1.833, false, false),
                (99, 2.5, 2.5, 2.5, false, false),
                (2.5, 2.5, 2.5, 59, false, true));
        }

        [Theory]
        [InlineData(0, 0, 0, 0)]
        [InlineData(-1, -2, -3, -4)]
        public void NoBandWithAWidth_ReturnsNull(double top, double bottom, double left, double right)
        {
            // Zero or negative widths on every side give null, not an empty list.
            Assert.Null(Plan(top, bottom, left, right));
        }

        // A band without ICs is one gap from ITO_UP to ITO_DOWN: one pass in the middle, two
        // passes, three thirds, or ITO_UP and equal steps below glueWidth. The last pass always
        // stops dispensing, also when it is the only one.
        [Theory]
        [InlineData(1.0, new[] { 0.5 })]
        [InlineData(2.0, new[] { 0.5, 1.5 })]
        [InlineData(2.1, new[] { 0.7, 1.4 })]
        [InlineData(3.0, new[] { 0.5, 1.167, 1.833, 2.5 })]
        public void BandGaps_BecomePassOffsets(double band, double[] rows)
        {
            // For a band of 3.0 the first row is at 0.5 and the last at 2.5. The gap of 2 is split
            // into three steps of 0.667, giving 1.167 and 1.833.
            var path = Plan(band, 0, 0, 0);
            AssertRows(path, rows);
            Assert.True(path.Last().isEnd);
        }

        /// <summary>
        /// The IC spans Y 3 to 5. Rows step 0.733 up to 2.7 (3 - 0.3), two pieces run at the centre
        /// 4, and then rows step 0.84 from 5.3 (5 + 0.3) to 9.5.
        /// </summary>
        [Fact]
        public void BandWithIC_StepsToUDBeforeIt_PassesOnItsCentreLine_AndResumesUDPastIt()
        {
            // The worked example of ITO_planning: an IC at distance 3 whose smaller side is 2.
            // The row on the centre line is split in two segments.
            AssertRows(Plan(10, 0, 0, 0, IC(40, 3, 2, 20)), 0.5, 1.233, 1.967, 2.7, 4, 4, 5.3, 6.14, 6.98, 7.82, 8.66, 9.5);
        }

        [Fact]
        public void RightToLeftRow_MeetsICsInTravelOrder_WhateverOrderTheyAreGiven()
        {
            // The ICs span X 20 to 30 and 60 to 70. The right-to-left row at 2.5 is cut at 71/59
            // and at 31/19, so its middle piece both starts and ends dispensing.
            var path = Plan(8, 0, 0, 0, IC(20, 1, 3, 10), IC(60, 1, 3, 10));
            AssertLine((99, 2.5, 71, 2.5, false, true), path[1]);
            AssertLine((59, 2.5, 31, 2.5, true, true), path[2]);
            AssertLine((19, 2.5, 1, 2.5, true, false), path[3]);
        }

        [Fact]
        public void SideBand_TurnsTheICMargins_UDAlongThePassAndLRAcrossTheBand()
        {
            // The IC spans X 2 to 5 and Y 20 to 40. The vertical pass at 3.5 is cut 0.3 beyond the
            // IC along the pass, at 40.3 and 19.7.
            var path = Plan(0, 0, 8, 0, IC(2, 20, 20, 3));
            AssertLine((1, 1, 1, 59, false, false), path[1]);
            AssertLine((3.5, 59, 3.5, 40.3, false, true), path[2]);
            AssertLine((3.5, 19.7, 3.5, 1, true, false), path[3]);
        }

        [Fact]
        public void Rings_SplitASidePassAroundItsIC()
        {
            // The side IC spans X 95 to 98 and Y 20 to 40. Here the pass at 96.5 is cut 1 beyond
            // it, at 19 and 41.
            var path = Plan(8, 0, 0, 8, IC(40, 2, 3, 20), IC(95, 20, 20, 3));
            AssertLine((96.5, 3.5, 96.5, 19, false, true), path[6]);
            AssertLine((96.5, 41, 96.5, 59, true, false), path[7]);
        }

        [Fact]
        public void Rings_StopWhenABandIsDoneAndResumeOnTheBandStillOpen()
        {
            var path = Plan(3, 0, 0, 8);
            AssertLine((96.875, 2.5, 1, 2.5, false, true), path[7]);
            AssertLine((96, 2.5, 96, 59, true, false), path[8]);
            AssertLine((92.5, 2.5, 92.5, 59, false, true), path.Last());
        }
    }
}
