/*
 * Plans the coating path for ITO bands along the edges of a rectangular product, routing each pass
 * around any IC that sits inside a band. DJ_ITO assigns each IC to a band and sorts the ICs by
 * distance from that band's outer edge. It then does one of three things. A single band goes to
 * SingleITOplanning. Opposite bands are planned as separate single-band jobs. Any other layout is
 * turned in 90° steps by ProductRotate and coated in rings, one row of every open band per ring.
 * ITO_planning turns each band's IC distances into row offsets, with flags for the rows that pass
 * through an IC. Before every pass, IC_sort reorders the ICs, their distances and their covered
 * flags together, so ICs are met in travel order. Segments collect in a ProcessRecord with stroke
 * flags and are turned back by 360 minus the applied angle about the product centre, so the caller
 * gets them in its own frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TrajectoryAlgorithms
{
    /// <summary>
    /// Only static planners and the small geometry types they share; nothing is kept between calls.
    /// </summary>
    public class ITOAlgorithms
    {
        /// <summary>
        /// DJ方法设计ITO涂布轨迹
        /// </summary>
        /// <param name="product">产品</param>
        /// <param name="ICs">若干IC</param>
        /// <param name="ITO_UP_DOWN">[上部ITO距离产品边界距离，下部ITO距离产品边界距离]</param>
        /// <param name="ITO_LR">左右ITO距离产品边界距离</param>
        /// <param name="IC_UD">IC距离上部边界的距离</param>
        /// <param name="IC_LR">IC距离左边的距离</param>
        /// <param name="glueWidth">胶宽</param>
        /// <param name="glueBias">胶宽容差</param>
        /// <returns>返回产品的ITO轨迹</returns>
        public static List<Line> DJ_ITO(Product product, List<Rect> ICs,
             double[] ITO_UP_DOWN, double ITO_LR, double IC_UD,double IC_LR,double glueWidth,double glueBias)
        {
            // Left and right targets both come from ITO_LR, and the up and down values come from
            // the first two array entries.
            double ITO_UP = ITO_UP_DOWN[0], ITO_DOWN = ITO_UP_DOWN[1], ITO_LEFT_TARGET = ITO_LR, ITO_RIGHT_TARGET = ITO_LR;
            
            // LR is the clearance kept along a pass before and after an IC; UD is the clearance
            // across the pass that ITO_planning keeps between rows and an IC.
            Margin marginOfIC = new Margin(IC_LR,IC_UD);
            
            // Band widths are never below zero, so each Math.Sign gives 0 or 1 and the mask holds
            // one bit per band with coating. E.g. top 3 and right 2 give top | right = TopRight.
            Position ITOposition = (Position)((int)Position.top * Math.Sign(product.WidthOfTop) | (int)Position.left * Math.Sign(product.WidthOfLeft) | (int)Position.right * Math.Sign(product.WidthOfRight) | (int)Position.bottom * Math.Sign(product.WidthOfBottom));

            // With no band wider than zero the caller gets null, not an empty list.
            if (ITOposition == Position.none) return null;
            
            #region //数据预处理：将IC按到上下左右的距离进行排序
            ProcessRecord processRecord = new ProcessRecord();
            List<Rect> tmpIcs = new List<Rect>();
            double[] ic_pro_dis = new double[ICs.Count];//IC距离其所在涂布方向上的距离
            // ProductSize is rebuilt from the current corner and size on each call; Length runs
            // along Y and Width along X, which the corner fields of Rect depend on.
            product.ProductSize = new Rect(product.TopLeftPoint, product.Length, product.Width); // 产品自身大小
            // Each IC is tested against top, bottom, left and right in that order and takes the
            // first band that matches, so an IC in a corner where two bands meet goes to top or
            // bottom. An IC matching no test keeps Belong none and distance 0, which sorts it to
            // the front.
            for (int i = 0; i < ICs.Count; i++)
            {
                // The copy takes only position and size, so the caller's Rects are left as they
                // were and Belong starts as none.
                Rect tmpIC = new Rect(ICs[i].topLeftPoint, ICs[i].length, ICs[i].width);
                double ic_pro = 0;
                // The top test uses the IC's upper edge only: an IC whose upper edge lies less
                // than WidthOfTop below the product's top edge belongs to top even if it reaches
                // past the band.
                if (tmpIC.TopLeft.Y - product.ProductSize.TopLeft.Y < product.WidthOfTop)//上部ITO需要涂布的IC
                {
                    ic_pro = tmpIC.TopLeft.Y - product.ProductSize.TopLeft.Y;
                    // For top and bottom ICs the size across the band is length (the Y extent);
                    // for left and right it is width (the X extent).
                    tmpIC.widthForPlanning = tmpIC.length;
                    tmpIC.Belong = Position.top;
                }
                else if (tmpIC.TopLeft.Y - product.ProductSize.TopLeft.Y > product.Length - product.WidthOfBottom)//下部
                {
                    // Bottom distance runs from the IC's lower edge to the product's lower edge,
                    // so in every band the distance is measured from the band's outer edge inward.
                    ic_pro = product.ProductSize.BottomLeft.Y - tmpIC.BottomLeft.Y;
                    tmpIC.widthForPlanning = tmpIC.length;
                    tmpIC.Belong = Position.bottom;
                } 
                else if (tmpIC.TopLeft.X - product.ProductSize.TopLeft.X < product.WidthOfLeft)//左部
                {
                    ic_pro = tmpIC.TopLeft.X - product.ProductSize.TopLeft.X;
                    tmpIC.widthForPlanning = tmpIC.width;
                    tmpIC.Belong = Position.left;
                }
                else if(tmpIC.TopLeft.X-product.ProductSize.TopLeft.X>product.Width-product.WidthOfRight)//右部
                {
                    ic_pro = product.ProductSize.TopRight.X - tmpIC.TopRight.X;
                    tmpIC.widthForPlanning = tmpIC.width;
                    tmpIC.Belong = Position.right;
                }

                if (i == 0) // 直接添加进数组
                {
                    tmpIcs.Add(tmpIC);
                    ic_pro_dis[i] = ic_pro;
                }
                else
                {
                    // Keeps tmpIcs and ic_pro_dis sorted by ascending distance: the new IC walks
                    // the list and swaps with each entry farther than the one it carries, carrying
                    // the farther one on, and whatever it carries last is appended. E.g. distances
                    // [2, 5] plus a new 3: 3 passes 2, swaps with 5, and 5 is appended, giving [2,
                    // 3, 5]. Equal distances keep arrival order because the test is strict.
                    for (int j = 0; j < tmpIcs.Count; j++)//冒泡排序
                    {
                        if (ic_pro < ic_pro_dis[j])//当插入的IC距离方向线比当前IC近时，则交换位置
                        {
                            double tmp_dis = ic_pro;
                            ic_pro = ic_pro_dis[j];
                            ic_pro_dis[j] = tmp_dis;
                            Rect tmpRect = tmpIC;
                            tmpIC = tmpIcs[j];
                            tmpIcs[j] = tmpRect;
                        }
                    }
                    // The list holds i entries before this append, so slot i of ic_pro_dis is the
                    // one paired with the appended IC.
                    tmpIcs.Add(tmpIC);
                    ic_pro_dis[i] = ic_pro;
                }
            }
            #endregion

            // The centre is taken before any turn and is used both by ProductRotate and by the
            // final turn back, so both turns share one pivot.
            Vector2 rotatePivot = product.TopLeftPoint + new Vector2(product.Width, product.Length) / 2;//旋转中心

            double rotateAngle = 0;
            // Each angle below turns the bands into top and right (two adjacent bands) or top,
            // right and bottom (three bands). E.g. TopLeft turned 90° maps left to top and top to
            // right. TopRight, TopRight with bottom, and all four bands match no case and keep
            // angle 0. So in every layout that reaches the ring loop, the top band is present.
            switch (ITOposition)//调整产品产生水平/竖直的情况
            {
                case Position.top:
                case Position.bottom:
                case Position.left:
                case Position.right:
                    // The caller's ICs are passed as given; SingleITOplanning classifies and sorts
                    // them itself.
                    return SingleITOplanning(product, ICs, ITO_UP, ITO_DOWN, ITO_LEFT_TARGET, ITO_RIGHT_TARGET, marginOfIC, glueWidth, glueBias);
                case Position.TopLeft:
                    rotateAngle = 90;
                    break;
                case Position.BottomLeft:
                    rotateAngle = 180;
                    break;
                case Position.BottomRight:
                    rotateAngle = 270;
                    break;
                // Opposite bands share no corner. Each nonzero band is planned alone on a
                // full-size sub-product that keeps only that band, with only the ICs assigned to
                // it. The sub-paths are concatenated in the order top, bottom, left, right, and
                // each keeps its own first-start and last-end flags.
                case Position.top | Position.bottom:
                case Position.left | Position.right:

                    Product subProduct;
                    List<Rect> localICs = new List<Rect>();
                    List<Line> icLines = new List<Line>();
                    if (product.WidthOfTop != 0)
                    {
                        subProduct = new Product(product.WidthOfTop, 0, 0, 0, product.Length, product.Width, product.TopLeftPoint);
                        foreach (Rect ic in tmpIcs)
                            if (ic.Belong == Position.top)
                                localICs.Add(ic);

                        var ret = SingleITOplanning(subProduct, localICs, ITO_UP, ITO_DOWN, ITO_LEFT_TARGET, ITO_RIGHT_TARGET, marginOfIC, glueWidth, glueBias);
                        foreach (var line in ret)
                            icLines.Add(line);
                    }
                    if (product.WidthOfBottom != 0)
                    {
                        // The same list served the previous band, so it is emptied before being
                        // refilled.
                        localICs.Clear();
                        subProduct = new Product(0, product.WidthOfBottom, 0, 0, product.Length, product.Width, product.TopLeftPoint);
                        foreach (Rect ic in tmpIcs)
                            if (ic.Belong == Position.bottom)
                                localICs.Add(ic);
                        var ret = SingleITOplanning(subProduct, localICs, ITO_UP, ITO_DOWN, ITO_LEFT_TARGET, ITO_RIGHT_TARGET, marginOfIC, glueWidth, glueBias);
                        foreach (var line in ret)
                            icLines.Add(line);
                    }
                    if (product.WidthOfLeft != 0)
                    {
                        localICs.Clear();
                        subProduct = new Product(0, 0, product.WidthOfLeft, 0, product.Length, product.Width, product.TopLeftPoint);
                        foreach (Rect ic in tmpIcs)
                            if (ic.Belong == Position.left)
                                localICs.Add(ic);
                        var ret = SingleITOplanning(subProduct, localICs, ITO_UP, ITO_DOWN, ITO_LEFT_TARGET, ITO_RIGHT_TARGET, marginOfIC, glueWidth, glueBias);
                        foreach (var line in ret)
                            icLines.Add(line);
                    }
                    if (product.WidthOfRight != 0)
                    {
                        localICs.Clear();
                        subProduct = new Product(0, 0, 0, product.WidthOfRight, product.Length, product.Width, product.TopLeftPoint);
                        foreach (Rect ic in tmpIcs)
                            if (ic.Belong == Position.right)
                                localICs.Add(ic);
                        var ret = SingleITOplanning(subProduct, localICs, ITO_UP, ITO_DOWN, ITO_LEFT_TARGET, ITO_RIGHT_TARGET, marginOfIC, glueWidth, glueBias);
                        foreach (var line in ret)
                            icLines.Add(line);
                    }
                    return icLines;
                case Position.TopLeft | Position.right:
                    rotateAngle = 90;
                    break;
                case Position.TopLeft | Position.bottom:
                    rotateAngle = 180;
                    break;
                case Position.BottomRight | Position.left:
                    rotateAngle = 270;
                    break;
            }

            // From here ICs is the distance-sorted list, so ICs[i] and ic_pro_dis[i] describe the
            // same IC; IC_sort keeps that pairing when it reorders both.
            ICs = tmpIcs;
            // Each 90° step moves the product corner, shifts band widths one side round, turns
            // every IC and remaps its band, and swaps the margin's LR and UD. The distances in
            // ic_pro_dis stay valid because a turn does not change an IC's distance from its own
            // edge.
            if (rotateAngle != 0)
                ProductRotate(ref product, ref ICs, rotateAngle, rotatePivot,ref ITO_UP,ref ITO_DOWN,ref ITO_UP,ref ITO_DOWN,ref marginOfIC);

            List<bool> isTop_GlueThroughIC = new List<bool>(),
                       isBottom_GlueThroughIC = new List<bool>(),
                       isLeft_GlueThroughIC = new List<bool>(),
                       isRight_GlueThroughIC = new List<bool>();

            // Each list holds one band's row offsets, each measured from the row before (the first
            // from the band's outer edge), and is empty for a zero-width band. ICs are still in
            // distance order here, as IC_sort has not yet run, which ITO_planning needs.
            List<double> ITO_UP_Width = ITO_planning(ICs, ic_pro_dis, product, glueWidth, glueBias, ITO_UP, ITO_DOWN, marginOfIC, ref isTop_GlueThroughIC, Position.top),
                         ITO_DOWN_Width = ITO_planning(ICs, ic_pro_dis, product, glueWidth, glueBias, ITO_UP, ITO_DOWN, marginOfIC, ref isBottom_GlueThroughIC, Position.bottom),
                         ITO_LEFT_Width = ITO_planning(ICs, ic_pro_dis, product, glueWidth, glueBias, ITO_UP, ITO_DOWN, marginOfIC, ref isLeft_GlueThroughIC, Position.left),
                         ITO_RIGHT_Width = ITO_planning(ICs, ic_pro_dis, product, glueWidth, glueBias, ITO_UP, ITO_DOWN, marginOfIC, ref isRight_GlueThroughIC, Position.right);
           
            // isIcCover is paired with ICs by index; an IC is marked once a pass has routed around
            // it, so no later pass routes around it again.
            bool[] isIcCover = new bool[ic_pro_dis.Length];
            // True means the band has no rows left to draw; absent bands start out covered.
            bool isTopCover = product.WidthOfTop == 0,
                 isRightCover = product.WidthOfRight == 0,
                 isBottomCover = product.WidthOfBottom == 0,
                 isLeftCover = product.WidthOfLeft == 0;
            // These four values hold how far the rows drawn so far reach in from each edge. If the
            // left or bottom band is absent, passes along the other sides stop ITO_LR short of
            // that edge; top and right start at 0.
            double up = 0, right = 0,
                    left = isLeftCover ? ITO_LEFT_TARGET : 0,
                    bottom = isBottomCover ? ITO_LR : 0;//目前点相对于产品左上角顶点的坐标
            Vector2 current, lineto;

            // k is the ring index: ring k draws row k of every band that still has rows.
            int k = 0;
            // Even rings run clockwise (top, right, bottom, left) and odd rings counter-clockwise
            // (left, bottom, right, top), so each ring starts near where the previous one ended. A
            // covered band's side is skipped, and its neighbours then run to that edge's offset
            // instead of stopping at the band's next row.
            while (!(isTopCover && isBottomCover && isLeftCover && isRightCover))
            {
                if (k % 2 == 0)
                {
                    // The IC loops below only move current forward, so each band's ICs must come
                    // in the order this pass reaches them.
                    ICs = IC_sort(ICs, ic_pro_dis, Direction.Clockwise, ref isIcCover);

                    if (!isTopCover)
                    {
                        // Only the very first segment of the whole path opens a stroke here; a top
                        // row in a later ring continues on from the previous ring.
                        bool isReady = k == 0;
                        // E.g. left 2, ITO_LEFT_Width[k] 1, up 3 and ITO_UP_Width[k] 0.5 start
                        // this row at (3, 3.5) from the top-left corner.
                        if (!isLeftCover) current = product.TopLeftPoint + new Vector2(left + ITO_LEFT_Width[k], up + ITO_UP_Width[k]);
                        else current = product.TopLeftPoint + new Vector2(left,  up + ITO_UP_Width[k]);

                        for (int i = 0; i < ICs.Count; i++)
                        {
                            // Only rows flagged by ITO_planning as crossing an IC may break around
                            // one, and each IC is routed around at most once.
                            if (ICs[i].Belong == Position.top && isTop_GlueThroughIC[k] && !isIcCover[i] )
                            {
                                // The row crosses the IC when its Y lies strictly inside the IC's
                                // vertical span; e.g. an IC from Y 10 to 14 is crossed by a row at
                                // 12 but not at 10 or 14.
                                if (Math.Abs(current.Y - ICs[i].TopLeft.Y - ICs[i].length / 2) < ICs[i].length / 2)//IC在当前涂布线上
                                {
                                    // The row moves onto the IC's centre line, and the rest of
                                    // this top row, its end point included, keeps that Y.
                                    current.Y = ICs[i].TopLeft.Y + ICs[i].length / 2;
                                    // The segment stops LR short of the IC's left edge and ends a
                                    // stroke; drawing resumes LR past the right edge, leaving a
                                    // gap of width plus twice LR.
                                    Vector2 lineTo = current + new Vector2(ICs[i].TopLeft.X - current.X - marginOfIC.LR, 0);

                                    processRecord.Add(current, lineTo, isReady, true);

                                    current = lineTo + new Vector2(ICs[i].width + marginOfIC.LR * 2, 0);
                                    isIcCover[i] = true;
                                    isReady = true;
                                }
                            }
                        }
                        
                        // Ends at the right edge minus the right rows drawn, and minus this ring's
                        // right row when the right band is still open.
                        if (!isRightCover) lineto = current + new Vector2(product.ProductSize.TopRight.X - current.X - right - ITO_RIGHT_Width[k], 0);//end点
                        else lineto = current + new Vector2(product.ProductSize.TopRight.X - current.X - right, 0);//end点
                       
                        // Ends the stroke when the right side is skipped but bottom or left will
                        // still be drawn, because that next segment starts away from this end.
                        processRecord.Add(current, lineto, isReady, isRightCover && !(isBottomCover && isLeftCover));
                    }
                    if (!isRightCover)
                    {
                        // A side segment opens a new stroke only if the segment before it closed
                        // one. The last recorded segment always exists because the first ring
                        // begins with a top segment.
                        bool lastState = processRecord.line.Last().isEnd;
                        if (!isTopCover) current = product.ProductSize.TopRight + new Vector2(-right - ITO_RIGHT_Width[k], up + ITO_UP_Width[k]);
                        else current = product.ProductSize.TopRight + new Vector2(-right - ITO_RIGHT_Width[k], up);
                        for (int i = 0; i < ICs.Count; i++)
                        {
                            if (ICs[i].Belong == Position.right && isRight_GlueThroughIC[k] && !isIcCover[i])
                            {
                                // A right column crosses an IC when its X lies strictly inside the
                                // IC's horizontal span; X is left as it is rather than moved to
                                // the IC centre.
                                if (Math.Abs(current.X - ICs[i].topLeftPoint.X - ICs[i].width / 2) < ICs[i].width / 2)//IC在当前涂布线上
                                {
                                    // Moving down: stop LR above the IC's top edge, then resume LR
                                    // below its bottom edge.
                                    Vector2 lineTo = current + new Vector2(0, ICs[i].TopLeft.Y - current.Y - marginOfIC.LR);
                                    processRecord.Add(current, lineTo, lastState, true);

                                    current = lineTo + new Vector2(0, ICs[i].length + marginOfIC.LR * 2);
                                    isIcCover[i] = true;
                                    lastState = true;
                                }
                            }
                        }

                        if (!isBottomCover) lineto = current + new Vector2(0, product.ProductSize.BottomRight.Y - current.Y - bottom - ITO_DOWN_Width[k]);//end点
                        else lineto = current + new Vector2(0, product.ProductSize.BottomRight.Y - current.Y - bottom);//end点
                        // Ends the stroke when bottom is done but left still has a row, because
                        // the left segment then starts at the left side rather than here.
                        processRecord.Add(current, lineto, lastState, isBottomCover && !isLeftCover);
                    }

                    if (!isBottomCover)
                    {
                        bool lastState = processRecord.line.Last().isEnd;
                        // 起始点
                        if (!isRightCover) current = product.ProductSize.BottomRight + new Vector2(-right - ITO_RIGHT_Width[k], -bottom - ITO_DOWN_Width[k]);
                        else current = product.ProductSize.BottomRight + new Vector2(-right, -bottom - ITO_DOWN_Width[k]);

                        for (int i = 0; i < ICs.Count; i++)
                        {
                            if (ICs[i].Belong == Position.bottom && isBottom_GlueThroughIC[k] && !isIcCover[i])
                            {
                                if (Math.Abs(current.Y - ICs[i].topLeftPoint.Y - ICs[i].length / 2) < ICs[i].length / 2)//IC在当前涂布线上
                                {
                                    // Moving left: stop LR right of the IC's right edge, then
                                    // resume LR left of its left edge.
                                    Vector2 lineTo = current + new Vector2( ICs[i].TopRight.X - current.X + marginOfIC.LR, 0);

                                    processRecord.Add(current, lineTo, lastState, true);

                                    current = lineTo + new Vector2(-ICs[i].width - marginOfIC.LR * 2, 0);
                                    isIcCover[i] = true;
                                    lastState = true;
                                }
                            }
                        }

                        // The end X is BottomLeft.X plus the left reach, plus this ring's left row
                        // when the left band is still open.
                        if (!isLeftCover) lineto = current - new Vector2(current.X - product.ProductSize.BottomLeft.X - left - ITO_LEFT_Width[k], 0);//end点
                        else lineto = current - new Vector2(current.X - product.ProductSize.BottomLeft.X - left, 0);//end点
                        // Ends the stroke when the left side is skipped, this is bottom's last
                        // row, and top or right still has rows for later rings.
                        processRecord.Add(current, lineto, lastState, isLeftCover && k >= ITO_DOWN_Width.Count - 1 && (k < ITO_UP_Width.Count - 1 || k < ITO_RIGHT_Width.Count - 1));
                    }

                    if (!isLeftCover)
                    {
                        bool lastState = processRecord.line.Last().isEnd;
                        // 起始点
                        if (!isBottomCover) current = product.ProductSize.BottomLeft + new Vector2(left + ITO_LEFT_Width[k], -bottom - ITO_DOWN_Width[k]);
                        else current = product.ProductSize.BottomLeft + new Vector2(left + ITO_LEFT_Width[k], -bottom);

                        for (int i = 0; i < ICs.Count; i++)
                        {
                            if (ICs[i].Belong == Position.left && isLeft_GlueThroughIC[k] && !isIcCover[i])
                            {
                                if (Math.Abs(current.X - ICs[i].topLeftPoint.X - ICs[i].width / 2) < ICs[i].width / 2)//IC在当前涂布线上
                                {
                                    
                                    // Moving up: stop LR below the IC's bottom edge, then resume
                                    // LR above its top edge.
                                    Vector2 lineTo = current + new Vector2(0, ICs[i].BottomLeft.Y + marginOfIC.LR - current.Y);

                                    processRecord.Add(current, lineTo, lastState, true);

                                    current = lineTo + new Vector2(0, -ICs[i].length - marginOfIC.LR * 2);
                                    isIcCover[i] = true;
                                    lastState = true;
                                }
                            }
                        }

                        if (!isTopCover) lineto = current - new Vector2(0, current.Y - product.ProductSize.TopLeft.Y -up - ITO_UP_Width[k]);//end点
                        else lineto = current - new Vector2(0, current.Y - product.ProductSize.TopLeft.Y - up);//end点
                        // Ends the stroke on left's last row while any other band still has rows.
                        processRecord.Add(current, lineto, lastState, k >= ITO_LEFT_Width.Count - 1 && (!isTopCover || !isRightCover || !isBottomCover));
                    }

                    // Each band's reach grows by the row just drawn; once k passes the end of a
                    // list nothing is added. E.g. top offsets [0.5, 1, 1] give up = 0.5, 1.5 and
                    // 2.5 after rings 0, 1 and 2.
                    up += k >= ITO_UP_Width.Count ? 0 : ITO_UP_Width[k];
                    right += k >= ITO_RIGHT_Width.Count ? 0 : ITO_RIGHT_Width[k];
                    bottom += k >= ITO_DOWN_Width.Count ? 0 : ITO_DOWN_Width[k];
                    left += k >= ITO_LEFT_Width.Count ? 0 : ITO_LEFT_Width[k];
                    // A band is covered once its last index has been used. An empty list gives
                    // Count − 1 = −1, so a zero-width band reads as covered from the first ring.
                    // The loop stops after the ring that uses the last row of the longest list.
                    isLeftCover = k >= ITO_LEFT_Width.Count - 1;
                    isBottomCover = k >= ITO_DOWN_Width.Count - 1;
                    isRightCover = k >= ITO_RIGHT_Width.Count - 1;
                    isTopCover = k >= ITO_UP_Width.Count - 1;
                    k++;
                }
                else
                {
                    // Counter-clockwise travel reverses each band's IC order to match the reversed
                    // passes below.
                    ICs = IC_sort(ICs, ic_pro_dis, Direction.CounterClockwise, ref isIcCover);

                    if (!isLeftCover)
                    {
                        // As in the clockwise ring, a segment opens a stroke only when the one
                        // before it closed one.
                        bool lastState = processRecord.line.Last().isEnd;
                        // 起始点
                        if (!isTopCover) current = product.ProductSize.TopLeft + new Vector2(left + ITO_LEFT_Width[k], up + ITO_UP_Width[k]);
                        else current = product.ProductSize.TopLeft + new Vector2(left + ITO_LEFT_Width[k], up);
                       
                        for (int i = 0; i < ICs.Count; i++)
                        {
                            if (ICs[i].Belong == Position.left && isLeft_GlueThroughIC[k] && !isIcCover[i])
                            {
                                // Left column crossing test, strict on both sides of the IC's X
                                // span.
                                if (Math.Abs(current.X - ICs[i].topLeftPoint.X - ICs[i].width/2) < ICs[i].width / 2)//若IC在当前涂布线上
                                {
                                    // Moving down: stop LR above the IC's top edge, then resume LR
                                    // below its bottom edge.
                                    Vector2 lineTo = current + new Vector2(0, ICs[i].TopLeft.Y - marginOfIC.LR - current.Y);

                                    processRecord.Add(current, lineTo, lastState, true);

                                    current = lineTo + new Vector2(0, ICs[i].length + marginOfIC.LR * 2);
                                    isIcCover[i] = true;
                                    lastState = true;
                                }
                            }
                        }
                        if(!isBottomCover) lineto = current + new Vector2(0, product.ProductSize.BottomLeft.Y - current.Y - bottom - ITO_DOWN_Width[k]);//end点
                        else lineto = current + new Vector2(0, product.ProductSize.BottomLeft.Y - current.Y - bottom);//end点
                        // Ends the stroke when bottom is done while right or top is still open.
                        processRecord.Add(current, lineto, lastState, isBottomCover && !(isRightCover && isTopCover));
                    }
                    if (!isBottomCover)
                    {
                        bool lastState = processRecord.line.Last().isEnd;
                        if (!isLeftCover) current = product.ProductSize.BottomLeft + new Vector2(left + ITO_LEFT_Width[k], -bottom - ITO_DOWN_Width[k]);
                        else current = product.ProductSize.BottomLeft + new Vector2(left, -bottom - ITO_DOWN_Width[k]);

                       for (int i = 0; i < ICs.Count; i++)
                        {
                            if (ICs[i].Belong == Position.bottom && isBottom_GlueThroughIC[k] && !isIcCover[i])
                            {
                                if (Math.Abs(current.Y - ICs[i].topLeftPoint.Y - ICs[i].length / 2) < ICs[i].length / 2)//IC在当前涂布线上
                                {

                                    // Moving right: stop LR left of the IC's left edge, then
                                    // resume LR past its right edge.
                                    Vector2 lineTo = current + new Vector2(ICs[i].TopLeft.X - current.X - marginOfIC.LR , 0);

                                    processRecord.Add(current, lineTo, lastState, true);

                                    current = lineTo + new Vector2(ICs[i].width + marginOfIC.LR * 2, 0);
                                    isIcCover[i] = true;
                                    lastState = true;
                                }
                            }
                        }

                        if (!isRightCover) lineto = current + new Vector2(product.ProductSize.BottomRight.X - current.X - right - ITO_RIGHT_Width[k], 0);//end点
                        else lineto = current + new Vector2(product.ProductSize.BottomRight.X - current.X - right, 0);//end点
                        // Ends the stroke when right is done but top still has a row.
                        processRecord.Add(current, lineto, lastState, isRightCover && !isTopCover);
                    }
                    
                    if (!isRightCover)
                    {
                        bool lastState = processRecord.line.Last().isEnd;
                        if (!isBottomCover) current = product.ProductSize.BottomRight + new Vector2(-right - ITO_RIGHT_Width[k], -bottom - ITO_DOWN_Width[k]);
                        else current = product.ProductSize.BottomRight + new Vector2(-right - ITO_RIGHT_Width[k], -bottom);

                        for (int i = 0; i < ICs.Count; i++)
                        {
                            if (ICs[i].Belong == Position.right && isRight_GlueThroughIC[k] && !isIcCover[i])
                            {
                                if (Math.Abs(current.X - ICs[i].topLeftPoint.X - ICs[i].width / 2) < ICs[i].width / 2)//IC在当前涂布线上
                                {
                                    // Moving up: stop LR below the IC's bottom edge, then resume
                                    // LR above its top edge.
                                    Vector2 lineTo = current - new Vector2(0, current.Y - ICs[i].BottomRight.Y - marginOfIC.LR);

                                    processRecord.Add(current, lineTo, lastState, true);

                                    current = lineTo + new Vector2(0, -ICs[i].length - marginOfIC.LR * 2);
                                    isIcCover[i] = true;
                                    lastState = true;
                                }
                            }
                        }

                        if (!isTopCover) lineto = current - new Vector2(0, current.Y - product.ProductSize.TopRight.Y - up - ITO_UP_Width[k]);//end点
                        else lineto = current - new Vector2(0, current.Y - product.ProductSize.TopRight.Y - up);//end点

                        // Ends the stroke when top is skipped, this is right's last row, and left
                        // or bottom still has rows.
                        processRecord.Add(current, lineto, lastState, isTopCover && k >= ITO_RIGHT_Width.Count - 1 && (k < ITO_LEFT_Width.Count - 1 || k < ITO_DOWN_Width.Count - 1));
                    }

                    if (!isTopCover)
                    {
                        bool lastState = processRecord.line.Last().isEnd;
                        // 起始点
                        if (!isRightCover) current = product.ProductSize.TopRight + new Vector2(-right - ITO_RIGHT_Width[k], up + ITO_UP_Width[k]);
                        else current = product.ProductSize.TopRight + new Vector2(-right, up + ITO_UP_Width[k]);

                        for (int i = 0; i < ICs.Count; i++)
                        {
                            if (ICs[i].Belong == Position.top && isTop_GlueThroughIC[k] && !isIcCover[i])
                            {
                                if (Math.Abs(current.Y - ICs[i].topLeftPoint.Y - ICs[i].length / 2) < ICs[i].length / 2)//IC在当前涂布线上
                                {
                                    // Moving left along the top: stop LR right of the IC's right
                                    // edge; unlike the clockwise top row, Y is not moved onto the
                                    // IC centre.
                                    Vector2 lineTo = current - new Vector2(current.X - ICs[i].TopRight.X - marginOfIC.LR, 0);

                                    processRecord.Add(current, lineTo, lastState, true);

                                    current = lineTo - new Vector2(ICs[i].width + marginOfIC.LR * 2, 0);
                                    isIcCover[i] = true;
                                    lastState = true;
                                }
                            }
                        }

                        if (!isLeftCover) lineto = current - new Vector2(current.X - product.ProductSize.TopLeft.X - left - ITO_LEFT_Width[k], 0);//end点
                        else lineto = current - new Vector2(current.X - product.ProductSize.TopLeft.X - left, 0);//end点
                        // Ends the stroke on top's last row while any other band still has rows.
                        processRecord.Add(current, lineto, lastState, k >= ITO_UP_Width.Count - 1 && (!isRightCover || !isBottomCover || !isLeftCover));
                    }

                    // Same bookkeeping as at the end of the clockwise ring.
                    up += k >= ITO_UP_Width.Count ? 0 : ITO_UP_Width[k];
                    right += k >= ITO_RIGHT_Width.Count ? 0 : ITO_RIGHT_Width[k];
                    bottom += k >= ITO_DOWN_Width.Count ? 0 : ITO_DOWN_Width[k];
                    left += k >= ITO_LEFT_Width.Count ? 0 : ITO_LEFT_Width[k];
                    isLeftCover = k >= ITO_LEFT_Width.Count - 1;
                    isBottomCover = k >= ITO_DOWN_Width.Count - 1;
                    isRightCover = k >= ITO_RIGHT_Width.Count - 1;
                    isTopCover = k >= ITO_UP_Width.Count-1;
                    k++;
                }
            }

            // Turning by 360 − rotateAngle about the same pivot undoes ProductRotate's turn; for
            // an unturned product that is a full turn. The first segment always opens a stroke and
            // the last always closes one. With a single segment only the first branch runs, so its
            // end flag comes from the record.
            List<Line> lastLines = new List<Line>();
            for(int i = 0;i< processRecord.line.Count;i++)
            {
                Vector2 start = RotateAndTranslate(360 - rotateAngle, rotatePivot, processRecord.line[i].Start);
                Vector2 end = RotateAndTranslate(360 - rotateAngle, rotatePivot, processRecord.line[i].End);
                if(i==0)
                    lastLines.Add(new Line(start, end, true, processRecord.line[i].isEnd));
                else if(i==processRecord.line.Count-1)
                    lastLines.Add(new Line(start, end, processRecord.line[i].isStart, true));
                else
                    lastLines.Add(new Line(start, end, processRecord.line[i].isStart, processRecord.line[i].isEnd));
            }
            return lastLines;
        }

        /// <param name="product">产品类型有TL/Left/TR/Right/Top......../TL-LEFT/..../TR-TOP..../RB-TL....</param>
        private static List<Line> SingleITOplanning(Product product, List<Rect> ICs,
            double ITO_UP,double ITO_DOWN, double ITO_LEFT_TARGET, double ITO_RIGHT_TARGET, Margin marginOfIC, double glueWidth, double glueBias)
        {
            // Plans one band as parallel rows in a back-and-forth pattern. It classifies and sorts
            // the ICs, turns the product so the band is on top, and then walks the offsets from
            // ITO_planning. Even rows run right and odd rows run left, between ITO_LEFT_TARGET
            // from the left edge and ITO_RIGHT_TARGET from the right edge.
            List<Line> lines = new List<Line>();
            // Callers pass products with one nonzero band; any other mask falls through the switch
            // below with angle 0.
            Position ITOposition = (Position)((int)Position.top * Math.Sign(product.WidthOfTop) | (int)Position.left * Math.Sign(product.WidthOfLeft) | (int)Position.right * Math.Sign(product.WidthOfRight) | (int)Position.bottom * Math.Sign(product.WidthOfBottom));

            #region //数据预处理：将IC按到上下左右的距离进排序
            List<Rect> tmpIcs = new List<Rect>();
            double[] ic_pro_dis = new double[ICs.Count];//IC距离其所在涂布方向上的距离
            product.ProductSize = new Rect(product.TopLeftPoint, product.Length, product.Width); // 产品自身大小
            // Same classification and distance sort as in DJ_ITO.
            for (int i = 0; i < ICs.Count; i++)
            {
                Rect tmpIC = new Rect(ICs[i].topLeftPoint, ICs[i].length, ICs[i].width);
                double ic_pro = 0;
                if (tmpIC.TopLeft.Y - product.ProductSize.TopLeft.Y < product.WidthOfTop)//上部ITO需要涂布的IC
                {
                    ic_pro = tmpIC.TopLeft.Y - product.ProductSize.TopLeft.Y;
                    tmpIC.widthForPlanning = tmpIC.length;
                    tmpIC.Belong = Position.top;
                }
                else if (tmpIC.TopLeft.Y - product.ProductSize.TopLeft.Y > product.Length - product.WidthOfBottom)//下部
                {
                    ic_pro = product.ProductSize.BottomLeft.Y - tmpIC.BottomLeft.Y;
                    tmpIC.widthForPlanning = tmpIC.length;
                    tmpIC.Belong = Position.bottom;
                }
                else if (tmpIC.TopLeft.X - product.ProductSize.TopLeft.X < product.WidthOfLeft)//左部
                {
                    ic_pro = tmpIC.TopLeft.X - product.ProductSize.TopLeft.X;
                    tmpIC.widthForPlanning = tmpIC.width;
                    tmpIC.Belong = Position.left;
                }
                else if (tmpIC.TopLeft.X - product.ProductSize.TopLeft.X > product.Width - product.WidthOfRight)//右部
                {
                    ic_pro = product.ProductSize.TopRight.X - tmpIC.TopRight.X;
                    tmpIC.widthForPlanning = tmpIC.width;
                    tmpIC.Belong = Position.right;
                }

                if (i == 0) // 直接添加进数组
                {
                    tmpIcs.Add(tmpIC);
                    ic_pro_dis[i] = ic_pro;
                }
                else
                {
                    for (int j = 0; j < tmpIcs.Count; j++)//冒泡排序
                    {
                        if (ic_pro < ic_pro_dis[j])//当插入的IC距离方向线比当前IC近时，则交换位置
                        {
                            double tmp_dis = ic_pro;
                            ic_pro = ic_pro_dis[j];
                            ic_pro_dis[j] = tmp_dis;
                            Rect tmpRect = tmpIC;
                            tmpIC = tmpIcs[j];
                            tmpIcs[j] = tmpRect;
                        }
                    }
                    tmpIcs.Add(tmpIC);
                    ic_pro_dis[i] = ic_pro;
                }
            }
            // Rebinding the parameter to the sorted copy means later sorting reorders this local
            // list, not the caller's.
            ICs = tmpIcs;
            #endregion
            Vector2 rotatePivot = product.TopLeftPoint + new Vector2(product.Width, product.Length) / 2;//旋转中心

            double rotateAngle = 0;
            // The band is turned to the top: left by 90°, bottom by 180°, right by 270°; a top
            // band stays at 0.
            switch (ITOposition)//调整产品产生水平/竖直的情况
            {
                case Position.left:
                    rotateAngle = 90;
                    break;
                case Position.bottom:
                    rotateAngle = 180;
                    break;
                case Position.right:
                    rotateAngle = 270;
                    break;
            }

            // With angle 0 the rotation loop does not run.
            ProductRotate(ref product, ref ICs, rotateAngle, rotatePivot,ref ITO_UP,ref ITO_DOWN,ref ITO_UP,ref ITO_DOWN,ref marginOfIC);

            List<bool> isTop_GlueThroughIC = new List<bool>();
            // ITO_UP_Width holds per-row offsets, and isTop_GlueThroughIC gets the matching through-IC flags.
            List<double> ITO_UP_Width = ITO_planning(ICs, ic_pro_dis, product, glueWidth, glueBias,ITO_UP,ITO_DOWN, marginOfIC,ref isTop_GlueThroughIC, Position.top);
            Vector2 current;
            // Each row starts directly below the previous row's end point, so rows stack by
            // cumulative offsets. E.g. offsets [0.5, 1] with ITO_LEFT_TARGET 2 draw the first row
            // right from (2, 0.5), and the second row left from the first row's right end at Y
            // 1.5.
            Vector2 lineto = product.TopLeftPoint + new Vector2(ITO_LEFT_TARGET, 0);
            bool[] isIcCover = new bool[ic_pro_dis.Length];
            ProcessRecord processRecord = new ProcessRecord();
            for (int i = 0; i < ITO_UP_Width.Count; i++)
            {
                if (i % 2 == 0)
                {
                    // A row's first piece continues from the previous row's end; a new stroke
                    // opens only after a gap around an IC.
                    bool isReady = false;
                    current = lineto + new Vector2(0, ITO_UP_Width[i]);
                    ICs = IC_sort(ICs, ic_pro_dis, Direction.Clockwise,ref isIcCover);
                    for (int j = 0; j < ICs.Count; j++)
                    {

                        if (ICs[j].Belong == Position.top && isTop_GlueThroughIC[i] && !isIcCover[j] )
                        {
                            // The row crosses the IC when its Y is strictly inside the IC's
                            // vertical span.
                            if (Math.Abs(current.Y - ICs[j].topLeftPoint.Y - ICs[j].length / 2) < ICs[j].length / 2)//若IC在当前涂布线上
                            {
                                // Stop LR short of the IC's left edge, then resume LR past its
                                // right edge.
                                Vector2 lineTo = current + new Vector2(ICs[j].TopLeft.X - current.X - marginOfIC.LR, 0);

                                processRecord.Add(current, lineTo, isReady, true);

                                current = lineTo + new Vector2(ICs[j].width + marginOfIC.LR * 2, 0);
                                isIcCover[j] = true;
                                isReady = true;
                            }
                        }
                    }

                    // Rightward rows end ITO_RIGHT_TARGET before the right edge.
                    lineto = current + new Vector2(product.ProductSize.TopRight.X - current.X - ITO_RIGHT_TARGET, 0);

                    // Row-end segments never close a stroke, so the step down to the next row
                    // stays in the same stroke.
                    processRecord.Add(current, lineto, isReady, false);
                }
                else
                {
                    bool isReady = false;
                    current = lineto + new Vector2(0, ITO_UP_Width[i]);
                    ICs = IC_sort(ICs, ic_pro_dis, Direction.CounterClockwise,ref isIcCover);
                    for (int j = 0; j < ICs.Count; j++)
                    {
                        if (ICs[j].Belong == Position.top && isTop_GlueThroughIC[i] && !isIcCover[j])
                        {
                            if (Math.Abs(current.Y - ICs[j].topLeftPoint.Y - ICs[j].length / 2) < ICs[j].length / 2)//若IC在当前涂布线上
                            {
                                // Moving left: stop LR right of the IC's right edge, then resume
                                // LR left of its left edge.
                                Vector2 lineTo = current - new Vector2(current.X - ICs[j].TopRight.X - marginOfIC.LR, 0);

                                processRecord.Add(current, lineTo, isReady, true);

                                current = lineTo + new Vector2(-ICs[j].width - marginOfIC.LR * 2, 0);
                                isIcCover[j] = true;
                                isReady = true;
                            }
                        }
                    }

                    // Leftward rows end ITO_LEFT_TARGET after the left edge.
                    lineto = current - new Vector2(current.X - product.ProductSize.TopLeft.X - ITO_LEFT_TARGET, 0);

                    processRecord.Add(current, lineto, isReady, false);
                }

            }
            for (int k = 0; k < processRecord.line.Count; k++)
            {

                Vector2 start = RotateAndTranslate(360 - rotateAngle, rotatePivot, processRecord.line[k].Start);
                Vector2 end = RotateAndTranslate(360 - rotateAngle, rotatePivot, processRecord.line[k].End);
                // The first segment opens the path and, if it is also the only one, closes it too;
                // the last segment always closes it.
                if (k == 0)
                    lines.Add(new Line(start, end, true, processRecord.line[k].isEnd || k == processRecord.line.Count - 1));
                else if (k == processRecord.line.Count - 1)
                    lines.Add(new Line(start, end, processRecord.line[k].isStart, true));
                else
                    lines.Add(new Line(start, end, processRecord.line[k].isStart, processRecord.line[k].isEnd));
                
            }
          
            return lines;
        }
        /// <summary>
        /// IC按距离排序
        /// </summary>
        /// <param name="ICs">IC组</param>
        /// <param name="IC_dis">IC在放行线上距产品边沿的距离组</param>
        private static List<Rect> IC_sort(List<Rect> ICs, double[] IC_dis, Direction dir,ref bool[] isICCover) //ic按照距离排序函数
        {
            // For each position i this scans the later positions and swaps in any same-band IC
            // that comes earlier along the travel direction. Each band's ICs end up in travel
            // order, while every position keeps the band it had; ICs of different bands are never
            // compared or moved. The list and both arrays are reordered in place and the same list
            // is returned, so ICs[i], IC_dis[i] and isICCover[i] stay paired.
            for (int i = 0; i < ICs.Count; i++)
            {
                for (int j = i; j < ICs.Count; j++)
                {
                    // Read afresh on each j, because a swap may have replaced ICs[i].
                    Rect temp = ICs[i];

                    var isRear = false;
                    if (temp.Belong == ICs[j].Belong)
                    {
                        // Counter-clockwise order: top right to left, right bottom to top, left
                        // top to bottom, bottom left to right.
                        if (dir == Direction.CounterClockwise)
                        {
                            switch (temp.Belong)
                            {
                                case Position.top:
                                    isRear = temp.TopLeft.X < ICs[j].TopLeft.X; break;
                                case Position.right:
                                    isRear = temp.TopLeft.Y < ICs[j].TopLeft.Y; break;
                                case Position.left:
                                    isRear = temp.TopLeft.Y > ICs[j].TopLeft.Y; break;
                                case Position.bottom:
                                    isRear = temp.TopLeft.X > ICs[j].TopLeft.X; break;
                            }
                        }
                        else
                        {
                            // Clockwise order: top left to right, right top to bottom, left bottom
                            // to top, bottom right to left; e.g. top ICs at X 8 and 3 become [3,
                            // 8].
                            switch (temp.Belong)
                            {
                                case Position.top:
                                    isRear = temp.TopLeft.X > ICs[j].TopLeft.X; break;
                                case Position.right:
                                    isRear = temp.TopLeft.Y > ICs[j].TopLeft.Y; break;
                                case Position.left:
                                    isRear = temp.TopLeft.Y < ICs[j].TopLeft.Y; break;
                                case Position.bottom:
                                    isRear = temp.TopLeft.X < ICs[j].TopLeft.X; break;
                            }
                        }
                        // All three collections are swapped together so the pairing by index
                        // holds.
                        if (isRear)
                        {
                            double tmp_dis = IC_dis[i];

                            IC_dis[i] = IC_dis[j];
                            IC_dis[j] = tmp_dis;

                            Rect tmpRect = ICs[i];

                            ICs[i] = ICs[j];
                            ICs[j] = tmpRect;

                            bool tmpCover = isICCover[i];
                            isICCover[i] = isICCover[j];
                            isICCover[j] = tmpCover;

                        }
                    }
                }
            }
            return ICs;
        }

        /// <summary>
        /// 返回ITO轨迹中每一个转弯修正的长度
        /// </summary>
        /// <param name="ICs">IC组</param>
        /// <param name="IC_dis">IC在放行线上距产品边沿的距离组</param>
        /// <param name="product">产品形状</param>
        /// <param name="glueWidth">胶宽</param>
        /// <param name="glueBias">胶宽容差</param>
        /// <param name="ITO_UP">NG涂布ITO与产品上边缘距离</param>
        /// <param name="ITO_DOWN">NG涂布ITO与产品下边缘距离</param>
        /// <param name="marginOfIC">IC与产品边缘距离</param>
        /// <param name="isGlueThroughIC">每一个修正距离对应的IC胶是否穿过IC的bool，只有bool值为True时IC位置才能做ITO点
        /// （主要原因在于ITO修正过程中并不停止，IC涂布时会与ITO的涂布重叠，此时值为False）</param>
        /// <param name="ITOposition">当前涂布的位置（为了能适配左右和上下涂布须加此变量）</param>
        private static List<double> ITO_planning(List<Rect> ICs, double[] IC_Dis, Product product, double glueWidth, double glueBias,  double ITO_UP, double ITO_DOWN, Margin marginOfIC, ref List<bool> isGlueThroughIC, Position ITOposition)
        {
            // Returns row offsets for one band, each measured from the previous row, with a flag
            // list of the same length. The band's ICs are taken in the order of ICs, which the
            // callers keep sorted by distance, so the gaps are walked from the outer edge inward.
            // For each gap the rows depend on how wide the gap is, followed by one flagged row on
            // the next IC's centre line.
            switch (ITOposition) //调整输出为垂直时条件
            {
                case Position.top:
                    if (product.WidthOfTop == 0) return new List<double>(); break;
                case Position.left:
                    if (product.WidthOfLeft == 0) return new List<double>(); break;
                case Position.right:
                    if (product.WidthOfRight == 0) return new List<double>(); break;
                case Position.bottom:
                    if (product.WidthOfBottom == 0) return new List<double>(); break;
            }

            // lastPoint is the distance from the edge up to which the band is handled (the far
            // side of the last IC), deltaWidth is the next obstacle's distance, and cut is the gap
            // between them.
            double lastPoint = 0;
            double deltaWidth = 0;
            double cut;

            List<double> ITO_Line_Add = new List<double>();
            List<Rect> icsTmp = new List<Rect>();
            List<double> ictmpDis = new List<double>();
            int icCount = 0;
            // icCount walks ICs in step with IC_Dis, so each kept distance belongs to its IC.
            foreach (var ic in ICs)
            {
                if (ic.Belong == ITOposition)
                {
                    icsTmp.Add(ic);
                    ictmpDis.Add(IC_Dis[icCount]);
                }
                icCount++;
            }

            // UpperBound is the clearance after the previous obstacle (ITO_UP from the edge for
            // the first gap, UD after an IC). lowerBound is the clearance before the next one (UD
            // before an IC, ITO_DOWN before the band's inner edge).
            double UpperBound = ITO_UP;
            double lowerBound = ictmpDis.Count == 0 ? ITO_DOWN : marginOfIC.UD;//如果没有IC直接返回下边界值
            double ic_Width = 0;
            // There are Count + 1 gaps; the last runs from the final IC, or the edge, to the
            // band's inner edge.
            for (int j = 0; j < ictmpDis.Count + 1; j++)//start循环
            {
                // The default step into an IC row is UD, matching the lowerBound the wide-gap
                // cases leave before that IC.
                double GlueThroughIC = marginOfIC.UD;
                if (j == ictmpDis.Count)//最后一个IC后的胶
                {
                    UpperBound = j==0? ITO_UP: marginOfIC.UD;
                    switch (ITOposition)
                    {
                        case Position.top:
                            deltaWidth = product.WidthOfTop;
                            break;
                        case Position.left:
                            deltaWidth = product.WidthOfLeft;
                            break;
                        case Position.right:
                            deltaWidth = product.WidthOfRight;
                            break;
                        case Position.bottom:
                            deltaWidth = product.WidthOfBottom;
                            break;
                    }


                    lowerBound = ITO_DOWN;
                }
                else
                    deltaWidth = ictmpDis[j];

                // E.g. a previous IC at distance 2 and size 1 gives lastPoint 3; a next IC at 7
                // gives cut 4.
                cut = deltaWidth - lastPoint;//根据当前IC和上一个IC与边沿的距离求得差值，即为两IC之间的IC距离

                // When cut is 0 or less, as with an IC that overlaps the previous IC's span, no
                // rows are added, not even that IC's own row, and lastPoint and ic_Width stay
                // unchanged.
                if (cut > 0)//如果修正量大于0，进行修正处理：
                {
                    if (cut <= glueWidth + glueBias)//第一种情况，即修正量小于胶宽,涂一次
                    {
                        // One row in the middle of the gap; the ic_Width/2 term steps from the
                        // previous IC's centre row to its far side. E.g. ic_Width 1 and cut 1 give
                        // 0.5 + 0.5 = 1.
                        ITO_Line_Add.Add(ic_Width / 2 + cut / 2);
                        isGlueThroughIC.Add(false);
                        GlueThroughIC = cut / 2;

                    }
                    else if (cut <= 2 * glueWidth)//第二种情况，即修正量大于胶宽小于两倍胶宽，涂两次
                    {
                        // Two rows: the first UpperBound past the far side, the second stopping
                        // lowerBound before the next obstacle.
                        ITO_Line_Add.Add(ic_Width / 2 + UpperBound);
                        isGlueThroughIC.Add(false);

                        ITO_Line_Add.Add(cut - UpperBound - lowerBound);
                        isGlueThroughIC.Add(false);
                    }
                    else if (cut <= 2 * glueWidth + glueBias)//第三种情况，
                    {
                        // Three equal steps of cut/3: two rows in the gap, with the IC row taking
                        // the third step.
                        ITO_Line_Add.Add(cut / 3 + ic_Width / 2);
                        isGlueThroughIC.Add(false);

                        ITO_Line_Add.Add(cut / 3);
                        isGlueThroughIC.Add(false);
                        GlueThroughIC = cut / 3;
                    }
                    else
                    {
                        // The first row sits UpperBound past the far side, and the span between
                        // the two bounds is cut into equal steps. E.g. glueWidth 1, glueBias 0.2,
                        // cut 5, both bounds 0.5 and ic_Width 0 give a first row at 0.5 and a span
                        // of 4.
                        ITO_Line_Add.Add(ic_Width / 2 + UpperBound);
                        cut = cut - UpperBound - lowerBound;
                        isGlueThroughIC.Add(false);
                        
                        // num exceeds span/glueWidth, so each step is below glueWidth. For the
                        // example span of 4, num is 5 and the steps are 0.8, ending at 4.5 = cut −
                        // lowerBound.
                        int num = (int)Math.Floor(cut / glueWidth) + 1;

                        for (int k = 0; k < num; k++)
                        {
                            ITO_Line_Add.Add(cut / num);
                            isGlueThroughIC.Add(false);
                        }
                    }



                    if (j != icsTmp.Count)
                    {
                        // The IC's size across the band is taken as its smaller side, whichever
                        // band it is in.
                        ic_Width = icsTmp[j].length < icsTmp[j].width ? icsTmp[j].length : icsTmp[j].width; // IC胶宽修正输入


                        // The offsets since the previous IC row total half the previous IC size,
                        // plus cut, plus half this IC size, so this row lands on the IC's centre
                        // line. E.g. prior size 1, cut 4 and size 2 give 0.5 + 4 + 1.
                        ITO_Line_Add.Add(GlueThroughIC + ic_Width / 2);
                        isGlueThroughIC.Add(true);
                        // Far side of this IC, measured from the band's outer edge.
                        lastPoint = ictmpDis[j] + ic_Width;
                        UpperBound = marginOfIC.UD;
                    }
                }


            }

            return ITO_Line_Add;
        }

        /// <summary>
        /// 将产品绕某点旋转一定角度，并将IC的位置、所属等状态相应更新
        /// </summary>
        /// <param name="product">待处理的产品</param>
        /// <param name="ICs">所有IC</param>
        /// <param name="rotateAngle">旋转角度</param>
        /// <param name="rotatePivot">旋转中心</param>
        private static void ProductRotate(ref Product product, ref List<Rect> ICs, double rotateAngle, Vector2 rotatePivot,
            ref double ITO_UP,ref double ITO_DOWN,ref double ITO_LEFT,ref double ITO_RIGHT,ref Margin ICmargin)
        {
            // Each pass turns by 90°; any remainder under 90° is not applied, and an angle below
            // 90 changes nothing.
            while (rotateAngle - 90 >= 0)//产品旋转
            {
                // The pre-turn rectangle is kept because product is replaced on the next line.
                Rect sizenow = product.ProductSize;
                // Band widths move one side clockwise (left to top, top to right, right to bottom,
                // bottom to left), Length and Width swap, and the pre-turn bottom-left corner
                // becomes the new top-left.
                product = new Product(product.WidthOfLeft, product.WidthOfRight, product.WidthOfBottom, product.WidthOfTop, product.Width, product.Length, RotateAndTranslate(90, rotatePivot, sizenow.BottomLeft));
                // The Product constructor does not set ProductSize, so it is built here from the
                // turned corner and swapped size.
                product.ProductSize = new Rect(RotateAndTranslate(90, rotatePivot, sizenow.BottomLeft), product.Length, product.Width); // 产品自身大小, 需要进行角度转换           

                List<Rect> rotate_IC_tmp = new List<Rect>();
                Rect tmp_icpoints;
                Position HowtoChange = Position.none;



                foreach (var IC in ICs)//IC旋转
                {
                    // The band mapping matches the width mapping above.
                    switch (IC.Belong)
                    {
                        case Position.top: HowtoChange = Position.right; break;
                        case Position.right: HowtoChange = Position.bottom; break;
                        case Position.bottom: HowtoChange = Position.left; break;
                        case Position.left: HowtoChange = Position.top; break;
                    }

                    // The IC's pre-turn bottom-left corner becomes its top-left and its length and
                    // width swap; Belong is set after construction because the Rect constructor
                    // sets it to none.
                    tmp_icpoints = new Rect(RotateAndTranslate(90, rotatePivot, IC.BottomLeft), IC.width, IC.length)
                    {
                        Belong = HowtoChange,
                        widthForPlanning = IC.widthForPlanning
                    };
                    rotate_IC_tmp.Add(tmp_icpoints);
                }

                // The caller's variable now refers to the new list; the list it held before is not
                // changed.
                ICs = rotate_IC_tmp;

                //调整ITO
                double ITOlefttmp = ITO_LEFT, ITOrighttmp = ITO_RIGHT, ITOuptmp = ITO_UP, ITODowntmp = ITO_DOWN;
                // Up and down take the old left and right values, and left and right take the old
                // up and down values.
                ITO_UP = ITOlefttmp;
                ITO_DOWN = ITOrighttmp;
                ITO_LEFT = ITOuptmp;
                ITO_RIGHT = ITODowntmp;
                // Swap acts on the ref parameter, so the caller's Margin changes; after an odd
                // number of turns, LR and UD are exchanged.
                ICmargin.Swap();


                rotateAngle -= 90;
            }
        }
        /// <summary>
        /// Turns point about translate by angle degrees with the matrix [cos −sin; sin cos]. With Y
        /// pointing down, a positive angle turns clockwise on screen. E.g. 90° about (0, 0) maps
        /// (0, −1) to about (1, 0), so a point on the top side moves to the right. Cosine and sine
        /// of 90° are not exact in floating point, so results carry tiny residue.
        /// </summary>
        private static Vector2 RotateAndTranslate(double angle, Vector2 translate, Vector2 point) //坐标转换
        {
            angle *= (Math.PI / 180);
            Vector2 result = new Vector2();
            point = point - translate;
            result.X = Vector2.DotProduct(new Vector2(Math.Cos(angle), -Math.Sin(angle)), point);
            // Math.Cos(-angle) equals Math.Cos(angle).
            result.Y = Vector2.DotProduct(new Vector2(Math.Sin(angle), Math.Cos(-angle)), point);
            return result + translate;
        }

        /// <summary>
        /// The corners are computed once in the constructor, so writing topLeftPoint, length or
        /// width afterwards does not move them; length is the Y extent and width is the X extent.
        /// </summary>
        public struct Rect
        {
            internal Vector2 TopLeft, TopRight, BottomLeft, BottomRight;
            public Vector2 topLeftPoint;
            public double length, width;
            /// <summary>
            /// The band the planners assign; the constructor sets none.
            /// </summary>
            internal Position Belong;
            /// <summary>
            /// The size across the band, set during classification and carried through
            /// ProductRotate.
            /// </summary>
            internal double widthForPlanning;

            public Rect(Vector2 topLeft, double Length, double Width)
            {
                width = Width;
                length = Length;
                topLeftPoint = topLeft;
                TopLeft = topLeft;
                TopRight = topLeft + new Vector2(Width, 0);
                BottomLeft = topLeft + new Vector2(0, Length);
                BottomRight = topLeft + new Vector2(Width, Length);
                Belong = Position.none;
                widthForPlanning = 0;
            }
        }
        private enum Direction
        {
            Clockwise, CounterClockwise
        }

        /// <summary>
        /// Bit values, so a set of bands is their OR and none (0) means no band.
        /// </summary>
        internal enum Position //产品内IC的位置
        {
            none,
            top = 2,
            bottom = 4,
            left = 8,
            right = 16,
            TopLeft = top | left,
            TopRight = top | right,
            BottomLeft = bottom | left,
            BottomRight = bottom | right
        }
        private struct Margin
        {
            public double LR;//IC与左右边缘的距离
            public double UD;//IC与上下边缘的距离
            public Margin(double lr, double ud)
            {
                LR = lr;
                UD = ud;
            }
            /// <summary>
            /// Mutates this and returns a copy of the result; called on a local or ref variable, it
            /// changes that variable.
            /// </summary>
            public Margin Swap()//上下左右两组参数的变换
            {
                double tmp = UD;
                UD = LR;
                LR = tmp;
                return this;
            }
        }

        /// <summary>
        /// Planners read only line; the point lists repeat the same starts and ends.
        /// </summary>
        private class ProcessRecord
        {
            public void Add(Vector2 startPoint, Vector2 endPoint,bool isStart,bool isEnd)
            {
                startPoints.Add(startPoint);
                endPoints.Add(endPoint);
                line.Add(new Line(startPoint, endPoint, isStart, isEnd));
            }
            public List<Line> line = new List<Line>();
            public List<Vector2> startPoints = new List<Vector2>();
            public List<Vector2> endPoints = new List<Vector2>();
        }
        public class Product
        {
            private double widthOfTop;
            private double widthOfBottom;
            private double widthOfLeft;
            private double widthOfRight;
            public Rect ProductSize;
            public double WidthOfTop
            {
                get => widthOfTop;
                set
                {
                    // Negative input, and NaN because the comparison fails, becomes 0; the other
                    // three setters replace only negative values.
                    widthOfTop = value > 0 ? value : 0;
                }
            }
            public double WidthOfBottom
            {
                get => widthOfBottom;
                set
                {
                    widthOfBottom = value;
                    if (value < 0)
                        widthOfBottom = 0;
                }
            }
            public double WidthOfLeft
            {
                get => widthOfLeft;
                set
                {
                    widthOfLeft = value;
                    if (value < 0)
                        widthOfLeft = 0;
                }
            }
            public double WidthOfRight
            {
                get => widthOfRight;
                set
                {
                    widthOfRight = value;
                    if (value < 0)
                        widthOfRight = 0;
                }
            }
            /// <summary>
            /// Length is the Y extent and Width the X extent, matching ProductSize.
            /// </summary>
            public double Length;
            public double Width;
            public Vector2 TopLeftPoint;
            /// <summary>
            /// Length, Width and ProductSize keep their defaults here.
            /// </summary>
            public Product()
            {
                WidthOfTop = 0;
                WidthOfBottom = 0;
                WidthOfLeft = 0;
                WidthOfRight = 0;
                TopLeftPoint = new Vector2(0, 0);
            }
            /// <summary>
            /// ProductSize is not set here; DJ_ITO, SingleITOplanning and ProductRotate set it.
            /// </summary>
            public Product(double widthOfTop, double widthOfBottom, double widthOfLeft, double widthOfRight, double length, double width, Vector2 topLeft)
            {
                WidthOfTop = widthOfTop;
                WidthOfBottom = widthOfBottom;
                WidthOfLeft = widthOfLeft;
                WidthOfRight = widthOfRight;
                Length = length;
                Width = width;
                TopLeftPoint = topLeft;
            }
        }
        /// <summary>
        /// The planners set isEnd before each gap around an IC and isStart after it; every path's
        /// first segment has isStart and its last has isEnd.
        /// </summary>
        public struct Line
        {
            public bool isStart;
            public bool isEnd;
            public Vector2 Start, End;
            public Line(Vector2 start, Vector2 end,bool isstart,bool isend)
            {
                Start = start;
                End = end;
                isStart = isstart;
                isEnd = isend;
            }
        }
    }
}
