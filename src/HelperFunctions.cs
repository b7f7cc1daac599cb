/*
 * Geometry and timing helpers for a game built on XNA vectors and Box2D shapes: a frame-rate
 * counter, a segment-intersection result, vector conversions, point and circle containment tests,
 * splitting of concave polygons into convex pieces, time-to-text formatting and indexed matrix
 * access. Most polygon code rests on Angle, which tests the sign of the cross product AB×AC, and
 * on IsPolygonConvex, IsPointInTriangle and IsPointInConvexPolygon built from it.
 * SplitConcavePolygon first calls MakePolygonClockwise, which may reverse the caller's list in
 * place so that IsPolygonValid's trial ear-clipping succeeds. It then runs the indexed
 * SplitConcavePolygon from every start index and keeps the result with the fewest pieces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Box2DX.Collision;

namespace ObsaRa
{
    /// <summary>
    /// Measures frames per second by calling Update once per frame; FPS is refreshed only when a
    /// full interval of game time has built up.
    /// </summary>
    class PerformanceCalculator
    {
        /// <summary>
        /// Length in seconds of each measuring window; FPS is recomputed at most once per window.
        /// </summary>
        private float m_fUpdateInterval = 1; // every second;
        private float m_fFps;
        private float m_fTimeSinceLastUpdate;
        /// <summary>
        /// Frames counted since the last FPS refresh; reset to 0 on each refresh.
        /// </summary>
        private float m_fFrameCount;

        public void Update(GameTime xGameTime)
        {
            // Counts frames against elapsed game time.
            float fElapsed = (float) xGameTime.ElapsedGameTime.TotalSeconds;
            m_fFrameCount++;
            m_fTimeSinceLastUpdate += fElapsed;
            // Strictly greater, so a window of exactly 1.0 s waits one more frame. Example: 61
            // frames of 1/60 s give about 1.0167 s, and FPS = 61 / 1.0167 = 60.
            if (m_fTimeSinceLastUpdate > m_fUpdateInterval)
            {
                m_fFps = m_fFrameCount / m_fTimeSinceLastUpdate;
                m_fFrameCount = 0;
                // The interval is subtracted rather than zeroed so the leftover time carries into
                // the next window, while the frame count restarts at 0.
                m_fTimeSinceLastUpdate -= m_fUpdateInterval;
            }
        }

        /// <summary>
        /// Stays 0 until the first window completes.
        /// </summary>
        public float FPS
        {
            get
            {
                return m_fFps;
            }
        }
    }

    /// <summary>
    /// Result of LineToLineIntersect; x and y are meaningful only when bIntersects is true,
    /// otherwise they keep their default 0.
    /// </summary>
    public class LinesIntercept
    {
        public bool bIntersects;
        public float x;
        public float y;
    }


    static class HelperFunctions
    {
        public static Vector2 Box2dVector2ToXna(Box2DX.Common.Vector2 vVector)
        {
            // Maintain precision from Box2D
            Microsoft.Xna.Framework.Vector2 vRv = new Vector2();
            vRv.X = vVector.X;
            vRv.Y = vVector.Y;
            return vRv;
        }

        public static bool CanPlayerBuyGame(Microsoft.Xna.Framework.PlayerIndex player)
        {
            // Get the signed in profile.
            Microsoft.Xna.Framework.GamerServices.SignedInGamer gamer = Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[player];

            // Return whether the profile is allowed to purchase content.
            if (gamer == null)
                return false;

            return gamer.Privileges.AllowPurchaseContent;
        }

        public static Box2DX.Common.Vector2 XnaVector2ToBox2d(Vector2 vVector)
        {
            // Maintain precision from Box2D
            Box2DX.Common.Vector2 vRv = new Box2DX.Common.Vector2();
            vRv.X = vVector.X;
            vRv.Y = vVector.Y;
            return vRv;
        }

        /// <summary>
        /// On a tie b is returned, which has the same value as a.
        /// </summary>
        public static int Max(int a, int b)
        {            
            if (a > b)
                return a;
            else
                return b;
        }

        /// <summary>
        /// Stops at the first polygon that contains the point; an empty list gives false. Each
        /// inner list must meet IsPointInConvexPolygon's winding rule, as the pieces from
        /// SplitConcavePolygon do.
        /// </summary>
        public static bool IsPointInAnyConvexPolygon(List<List<Vector2>> aavPolygons, Vector2 vPoint)
        {
            foreach (List<Vector2> avPolygon in aavPolygons)
            {
                if (IsPointInConvexPolygon(avPolygon, vPoint))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Bounds are inclusive, so a point lying exactly on an edge or corner of the box counts as
        /// inside.
        /// </summary>
        public static bool IsPointInAABB(AABB xAABB, Vector2 vPoint)
        {
            if (vPoint.X < xAABB.LowerBound.X)
                return false;
            if (vPoint.X > xAABB.UpperBound.X)
                return false;
            if (vPoint.Y < xAABB.LowerBound.Y)
                return false;
            if (vPoint.Y > xAABB.UpperBound.Y)
                return false;

            return true;
        }

        /// <summary>
        /// Linear interpolation through (x0, y0) and (x1, y1). Example: y0 = 10, y1 = 20, x0 = 0,
        /// x1 = 4, x = 1 gives 10 + 10 / 4 × 1 = 12.5. When x0 equals x1 the float division yields
        /// infinity or NaN.
        /// </summary>
        public static float Interpolate(float y0, float y1, float x0, float x1, float x)
        {
            return y0 + (y1 - y0) / (x1 - x0) * (x - x0);
        }

        /// <summary>
        /// Same formula applied to each component of the vectors.
        /// </summary>
        public static Vector2 Interpolate(Vector2 y0, Vector2 y1, float x0, float x1, float x)
        {
            return y0 + (y1 - y0) / (x1 - x0) * (x - x0);
        }

        /// <summary>
        /// Both values come from Atan2 in (-π, π], and their difference is not wrapped, so the
        /// result lies in (-2π, 2π). Example: A = (0,-1), B = (-1,0) gives π - (-π/2) = 3π/2.
        /// Normalizing does not change either Atan2 value.
        /// </summary>
        public static float GetAngle(Vector2 vA, Vector2 vB)
        {
            vA.Normalize();
            vB.Normalize();

            float fAngle = (float) (Math.Atan2(vB.Y, vB.X) - Math.Atan2(vA.Y, vA.X));

            return fAngle;
        }

        /// <summary>
        /// The dot product of the normal (-ABy, ABx) with AC equals the cross product AB×AC, so
        /// this is true only when that cross product is strictly negative. Example: A = (0,0), B =
        /// (1,0), C = (0,-1) gives -1, so true; collinear points give 0, so false.
        /// </summary>
        public static bool Angle(Vector2 vA, Vector2 vB, Vector2 vC)
        {
            Vector2 vNormalAB;
            Vector2 vSubABAC = vB - vA;
            Vector2 vSubACAB = vC - vA;

            // Get a normal to the line AB
            vNormalAB.X = -vSubABAC.Y;
            vNormalAB.Y = vSubABAC.X;

            // Is the dot product of this normal and AC less than zero?
            float fDotResult = (vNormalAB.X * vSubACAB.X) + (vNormalAB.Y * vSubACAB.Y);
            if (fDotResult < 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The normal is not normalized, so the dot product is |AB| times C's signed distance from
        /// line AB, and fRadie is compared against that scaled value. Example: A = (0,0), B =
        /// (2,0), C = (0,1) gives 2. With fRadie 0 this matches the three-argument overload.
        /// </summary>
        public static bool Angle(Vector2 vA, Vector2 vB, Vector2 vC, float fRadie)
        {
            Vector2 vNormalAB;
            Vector2 vSubABAC = vB - vA;
            Vector2 vSubACAB = vC - vA;

            // Get a normal to the line AB
             vNormalAB.X = -vSubABAC.Y;
            vNormalAB.Y = vSubABAC.X;

            // Is the dot product of this normal and AC less than the radius?
            float fDotResult = (vNormalAB.X * vSubACAB.X) + (vNormalAB.Y * vSubACAB.Y);
            if (fDotResult < (fRadie))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Rotates about the origin by fRotation radians, counter-clockwise in y-up axes. Example:
        /// (1,0) rotated by π/2 gives roughly (0,1).
        /// </summary>
        public static Vector2 RotatePoint(Vector2 vPoint, float fRotation)
        {
            Vector2 vRv = new Vector2();
            float fCos = (float) Math.Cos(fRotation);
            float fSin = (float) Math.Sin(fRotation);

            vRv.X = (vPoint.X * fCos) - (vPoint.Y * fSin);
            vRv.Y = (vPoint.X * fSin) + (vPoint.Y * fCos);

            return vRv;
        }

        /// <summary>
        /// The time is read to a float's seven significant digits, so 65.07 keeps its 7 hundredths;
        /// the fraction is whole hundredths, cut off rather than rounded. For 75.456 this gives
        /// "1:15:45". Minutes wrap at 60, so hours are dropped.
        /// </summary>
        public static string ConvertTimeToString(float fTime)
        {
            int iSeconds = (int) (decimal)fTime;
            int iHundredths = (int) (((decimal)fTime - iSeconds) * 100);

            string sHundredths = iHundredths.ToString();
            // Only the hundredths are padded to two digits; seconds and minutes are not, so 65.07
            // gives "1:5:07".
            if(iHundredths < 10 )
                sHundredths = "0" + sHundredths;

            int iS = iSeconds % 60;
            int iM = (iSeconds / 60) % 60;

            return iM + ":" + iS + ":" + sHundredths;
        }

        /// <summary>
        /// Same arithmetic as ConvertTimeToString, but seconds are also padded and each piece keeps
        /// its trailing colon. Example: 65.07 gives "1:", "05:", "07"; minutes stay unpadded.
        /// </summary>
        public static List<string> ConvertTimeToStringArray(float fTime)
        {
            int iSeconds = (int)(decimal)fTime;
            int iHundredths = (int)(((decimal)fTime - iSeconds) * 100);

            string sHundredths = iHundredths.ToString();
            if (iHundredths < 10)
                sHundredths = "0" + sHundredths;

            int iS = iSeconds % 60;
            int iM = (iSeconds / 60) % 60;

            string sTempS = iS.ToString();
            if (iS < 10)
                sTempS = "0" + sTempS;

            List<string> vsReturn = new List<string>();
            vsReturn.Add("" + iM + ":");
            vsReturn.Add( "" + sTempS + ":");
            vsReturn.Add( "" + sHundredths);
            return vsReturn;
        }
       

        /// <summary>
        /// Z is ignored; only X and Y are rotated about the origin.
        /// </summary>
        public static Vector2 RotatePoint(Vector3 vPoint, float fRotation)
        {
            Vector2 vRv = new Vector2();
            float fCos = (float)Math.Cos(fRotation);
            float fSin = (float)Math.Sin(fRotation);

            vRv.X = (vPoint.X * fCos) - (vPoint.Y * fSin);
            vRv.Y = (vPoint.X * fSin) + (vPoint.Y * fCos);

            return vRv;
        }

        /// <summary>
        /// Each consecutive triple (i, i+1, i+2), wrapping around, must pass Angle. So every turn
        /// must be strictly in one direction, and collinear neighbours make the polygon non-convex.
        /// An empty list gives true.
        /// </summary>
        public static bool IsPolygonConvex(List<Vector2> avVertices)
        {
            for (int i = 0; i < avVertices.Count; i++)
            {
                bool bAngle = Angle(avVertices[i % avVertices.Count], avVertices[(i + 1) % avVertices.Count], avVertices[(i + 2) % avVertices.Count]);
                if (bAngle == false)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null when neither winding passes IsPolygonValid. Either way avPolygon may be
        /// left reversed by MakePolygonClockwise.
        /// </summary>
        public static List<List<Vector2>> SplitConcavePolygon(List<Vector2> avPolygon)
        {
            if (MakePolygonClockwise(avPolygon) == true)
            {
                List<List<Vector2>> avConvexSplits = SplitConcavePolygon(avPolygon, 0);

                // Start index Count wraps to the same scan as start 0, so every start index is
                // tried at least once.
                for (int i = 1; i < avPolygon.Count + 1; i++)
                {
                    List<List<Vector2>> avTemp = SplitConcavePolygon(avPolygon, i);
                    // Strictly fewer, so on a tie the split from the earliest start index is kept.
                    if (avTemp.Count < avConvexSplits.Count)
                    {
                        avConvexSplits = avTemp;
                    }
                }
                return avConvexSplits;
            }
            else
                return null;
        }

        /// <summary>
        /// On true the list is in the winding that IsPolygonValid accepts. On false it is left
        /// reversed.
        /// </summary>
        public static bool MakePolygonClockwise(List<Vector2> avPolygon)
        {
            if (IsPolygonValid(avPolygon))
            {
                return true;
            }
            avPolygon.Reverse();
            if (IsPolygonValid(avPolygon))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the same ear-clipping as the indexed SplitConcavePolygon from start 0 without using
        /// the pieces. It returns false when a full scan finds no ear, and true once two or fewer
        /// vertices remain.
        /// </summary>
        public static bool IsPolygonValid(List<Vector2> avPolygon)
        {
            if (avPolygon.Count == 0)
                return false;

            // Clockwise test
            // Angle test (dot product not returning < 0)
            int iStartLoop = 0;

            // step 1. save all the vertices in a temporary list
            List<List<Vector2>> avPolygons = new List<List<Vector2>>();
            List<Vector2> avVertices = new List<Vector2>();
            foreach (Vector2 vVector in avPolygon)
            {
                avVertices.Add(vVector);
            }

            // Scanning starts at vertex 1. If i wraps back to 0 without a cut, no ear was found
            // and the polygon is rejected.
            int i = (iStartLoop + 1) % avVertices.Count;
            // step 2. start the loop
            while (avVertices.Count > 2)
            {
                // step 3. check if we have checked all vertices
                if (i == iStartLoop)
                    return false;

                List<Vector2> avPolysToCheck = new List<Vector2>();

                int iTemp = i;
                avPolysToCheck.Add(avVertices[i]);
                iTemp++;

                avPolysToCheck.Add(avVertices[iTemp % avVertices.Count]);
                iTemp++;
                avPolysToCheck.Add(avVertices[iTemp % avVertices.Count]);
                iTemp++;

                // The first triangle must turn the accepted way and contain no vertex of the whole
                // original polygon; vertices equal to its corners do not count.
                if (IsPolygonConvex(avPolysToCheck) && IsAnyPointInTriangle(avPolysToCheck[0], avPolysToCheck[1], avPolysToCheck[2], avPolygon) == false)
                {

                    // Grows the piece with the following vertices until it would wrap back to i or
                    // reach 8 vertices.
                    while (iTemp % avVertices.Count != i && avPolysToCheck.Count < 8)
                    {
                        avPolysToCheck.Add(avVertices[iTemp % avVertices.Count]);
                        iTemp++;

                        // The newest fan triangle is checked only against vertices still left. A
                        // vertex that breaks convexity or encloses one is dropped and growth
                        // stops.
                        if (IsPolygonConvex(avPolysToCheck) == false || IsAnyPointInTriangle(avPolysToCheck[0], avPolysToCheck[avPolysToCheck.Count - 2], avPolysToCheck[avPolysToCheck.Count - 1], avVertices) == true)
                        {
                            avPolysToCheck.RemoveAt(avPolysToCheck.Count - 1);
                            break;
                        }
                    }
                    avPolygons.Add(avPolysToCheck);

                    // Removes every vertex strictly between the piece's first and last, leaving
                    // their edge as the border with the rest. Remove deletes the first equal
                    // vector, so repeated coordinates may remove another occurrence.
                    for (int j = 1; j < avPolysToCheck.Count - 1; j++)
                    {
                        avVertices.Remove(avPolysToCheck[j]);
                    }

                    // Restarts the scan after each cut because indices shift once vertices are
                    // removed.
                    i = (iStartLoop + 1) % avVertices.Count;
                }
                else
                {
                    i++;
                    i %= avVertices.Count;
                }
            }
            return true;
        }

        /// <summary>
        /// Greedy ear-clipping from iStartIndex that returns convex pieces of at most 8 vertices.
        /// Example: a convex square in the accepted winding, start 0, yields one piece [v1, v2, v3,
        /// v0]. After removing v2 and v3 only two vertices remain, which ends the loop.
        /// </summary>
        public static List<List<Vector2>> SplitConcavePolygon(List<Vector2> avPolygon, int iStartIndex)
        {
            // step 1. save all the vertices in a temporary list
            List<List<Vector2>> avPolygons = new List<List<Vector2>>();
            List<Vector2> avVertices = new List<Vector2>();
            foreach (Vector2 vVector in avPolygon)
            {
                avVertices.Add(vVector);
            }

            // The loop stops when two or fewer vertices remain or when a scan returns to the start
            // index without a cut. An empty list throws DivideByZeroException on this modulo.
            int i = (iStartIndex + 1) % avVertices.Count;
            // step 2. start the loop
            while (avVertices.Count > 2 && i != iStartIndex % avVertices.Count)
            {

                List<Vector2> avPolysToCheck = new List<Vector2>();

                int iTemp = i;
                avPolysToCheck.Add(avVertices[i]);
                iTemp++;

                avPolysToCheck.Add(avVertices[iTemp % avVertices.Count]);
                iTemp++;
                avPolysToCheck.Add(avVertices[iTemp % avVertices.Count]);
                iTemp++;

                // Same ear test as in IsPolygonValid: the first triangle is checked against the
                // full input list.
                if (IsPolygonConvex(avPolysToCheck) && IsAnyPointInTriangle(avPolysToCheck[0], avPolysToCheck[1], avPolysToCheck[2], avPolygon) == false)
                {

                    while (iTemp % avVertices.Count != i && avPolysToCheck.Count < 8)
                    {
                        avPolysToCheck.Add(avVertices[iTemp % avVertices.Count]);
                        iTemp++;

                        if (IsPolygonConvex(avPolysToCheck) == false || IsAnyPointInTriangle(avPolysToCheck[0], avPolysToCheck[avPolysToCheck.Count - 2], avPolysToCheck[avPolysToCheck.Count - 1], avVertices) == true)
                        {
                            avPolysToCheck.RemoveAt(avPolysToCheck.Count - 1);
                            break;
                        }
                    }
                    avPolygons.Add(avPolysToCheck);

                    for (int j = 1; j < avPolysToCheck.Count - 1; j++)
                    {
                        avVertices.Remove(avPolysToCheck[j]);
                    }

                    // Scanning restarts after iStartIndex, taken modulo the new, smaller count.
                    i = (iStartIndex + 1) % avVertices.Count;
                }
                else
                {
                    i++;
                    i %= avVertices.Count;
                }
            }
            // If the scan ran out without clearing the polygon, only the pieces cut so far are
            // returned.
            return avPolygons;
        }

        /// <summary>
        /// Corners are excluded explicitly, and a point on an edge fails Angle's strict test. A
        /// triangle wound the other way contains no point.
        /// </summary>
        public static bool IsPointInTriangle(Vector2 vA, Vector2 vB, Vector2 vC, Vector2 vPoint)
        {
            if (vPoint == vA || vPoint == vB || vPoint == vC)
                return false;
            if (Angle(vA, vB, vPoint) == false)
                return false;
            if (Angle(vB, vC, vPoint) == false)
                return false;
            if (Angle(vC, vA, vPoint) == false)
                return false;
            return true;
        }

        /// <summary>
        /// Each edge must satisfy the radius overload of Angle, which compares edge length times
        /// signed distance against fRadie. An empty polygon gives true.
        /// </summary>
        public static bool IsCircleInConvexPolygon(List<Vector2> avPolygon, Vector2 vPoint, float fRadie)
        {

            // Pretty simple, work through all the lines of the polygon and see if the point is on the right side
            for (int i = 0; i < avPolygon.Count; i++)
            {
                if (Angle(avPolygon[i], avPolygon[(i + 1) % avPolygon.Count], vPoint, fRadie) == false)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Strict test: points on the boundary are outside, and the polygon must follow the winding
        /// that Angle accepts. An empty polygon gives true.
        /// </summary>
        public static bool IsPointInConvexPolygon(List<Vector2> avPolygon, Vector2 vPoint)
        {

            // Pretty simple, work through all the lines of the polygon and see if the point is on the right side
            for (int i = 0; i < avPolygon.Count; i++)
            {
                if(Angle(avPolygon[i], avPolygon[(i + 1) % avPolygon.Count], vPoint) == false)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true on the first point strictly inside; an empty list gives false.
        /// </summary>
        public static bool IsAnyPointInTriangle(Vector2 vA, Vector2 vB, Vector2 vC, List<Vector2> vPoints)
        {
            foreach (Vector2 vPoint in vPoints)
            {
                if (IsPointInTriangle(vA, vB, vC, vPoint) == true)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Intersects segment 1-2 with segment 3-4. bIntersects stays false for parallel or
        /// collinear segments (denom 0) or when either parameter falls outside 0..1. Example:
        /// (0,0)-(2,2) and (0,2)-(2,0) meet at (1,1) with uA = 0.5.
        /// </summary>
        public static LinesIntercept LineToLineIntersect( float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
        {
            float uA, uB, XInt, YInt, denom;
            LinesIntercept xRv = new LinesIntercept();

            // Cross product of the two direction vectors; zero means the segments are parallel or
            // collinear.
            denom = (y4 - y3) * (x2 - x1) - (x4 - x3) * (y2 - y1);
            if (denom != 0)
            {
                uA = ((x4 - x3) * (y1 - y3) - (y4 - y3) * (x1 - x3)) / denom;
                uB = ((x2 - x1) * (y1 - y3) - (y2 - y1) * (x1 - x3)) / denom;
                // uA runs along 1-2 and uB along 3-4. Both ends are inclusive, so segments
                // touching at an endpoint intersect.
                if (uA >= 0 && uA <= 1 && uB >= 0 && uB <= 1)
                {
                    XInt = x1 + uA * (x2 - x1);
                    YInt = y1 + uA * (y2 - y1);
                    xRv.bIntersects = true;
                    xRv.x = XInt;
                    xRv.y = YInt;
                    return xRv;
                }
            }
            return xRv;
        }

        /// <summary>
        /// Reduces fA into [0, fB) by repeated recursive subtraction or addition. Example: 7.5 and
        /// 2 go 5.5, 3.5, 1.5; -7 and 3 go -4, -1, 2. fB must be positive, or the recursion never
        /// ends. Recursion depth grows with fA / fB.
        /// </summary>
        public static float Modulus(float fA, float fB)
        {
            if (fA >= 0)
            {
                if (fA >= fB)
                    return Modulus(fA - fB, fB);
                else
                    return fA;
            }
            else
            {
                if (fA <= fB)
                    return Modulus(fA + fB, fB);
                else
                    return fA;
            }
        }

        /// <summary>
        /// Row-major index: position = (row - 1) × 4 + (column - 1). Example: 6 gives M23. Any
        /// index outside 0..15 gives 0.
        /// </summary>
        public static float GetValueInPosition(Matrix mMatrix, int iPosition)
        {
            switch (iPosition)
            {
                case 0:
                    return mMatrix.M11;
                case 1:
                    return mMatrix.M12;
                case 2:
                    return mMatrix.M13;
                case 3:
                    return mMatrix.M14;
                case 4:
                    return mMatrix.M21;
                case 5:
                    return mMatrix.M22;
                case 6:
                    return mMatrix.M23;
                case 7:
                    return mMatrix.M24;
                case 8:
                    return mMatrix.M31;
                case 9:
                    return mMatrix.M32;
                case 10:
                    return mMatrix.M33;
                case 11:
                    return mMatrix.M34;
                case 12:
                    return mMatrix.M41;
                case 13:
                    return mMatrix.M42;
                case 14:
                    return mMatrix.M43;
                case 15:
                    return mMatrix.M44;
                default:
                    return 0;
            }
        }

    }
}
