/*
 * Static helpers for random numbers and vectors, range and box tests, projectile arcs, scene
 * timers, dictionaries, enums and reflection lookups. Integer random calls go through randNum,
 * which makes the upper bound inclusive; the int vector overloads scale bounds by 100, so
 * components land on 0.01 steps. Distance tests compare squared magnitudes rather than taking
 * square roots. Timer helpers read Game_Manager's scaled or real scene time, and a timer at or
 * below -1 counts as unset.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;
using System.Reflection;
using System.Security.Cryptography;

/// <summary>
/// Extention class to have special methods used to help with mathematics
/// </summary>
public static class PriteVan
{
    /// <summary>
    /// Layer stack of 10, 100, 1000 ect to 1, 0.1, 0.01, ect
    /// <para/> > rounds value to an exact 0.01 increment (2 Decimals)
    /// <para/> > rounds value to an exact 0.1 increment (1 Decimals)
    /// </summary>
    /// <param name="inVal">Value to edit</param>
    /// <param name="zeroes">Number of zeroes to round to (1-7)</param>
    /// <returns>Float with decimals stripped</returns>
    public static float Round2Decimal(this float inVal, int zeroes = 2)
    {
        // value of 0 crashed the game!
        zeroes = Mathf.Max(1, (int)Mathf.Pow(10, zeroes));
        // The multiplier is 10 to the power of zeroes, e.g. 3.14159 with zeroes 2 gives 314.159,
        // rounds to 314 and returns 3.14. A negative zeroes yields 0 after the int cast, so the
        // Max above lifts it to 1, which rounds to a whole number.
        inVal *= zeroes;
        inVal = Mathf.RoundToInt(inVal);
        return inVal / zeroes;
    }
    /// <summary>
    /// Random chance, passed a value of 0-1
    /// <para/> > if 1, hits 100% of time
    /// <para/> > if 0.45f, hits 45% of time
    /// <para/> > if 0.25f, hits 25% of time
    /// </summary>
    /// <param name="inChance">chance to go through</param>
    /// <returns>true or false</returns>
    public static bool RandomChance(float inChance)
    {
        // Random.value spans 0 to 1 inclusive, so a chance of 1 or more always passes and a
        // negative chance never does.
        return UnityEngine.Random.value <= inChance;
    }
    public static bool RandomFiftyFifty()
    {
        return UnityEngine.Random.value <= 0.5f;
    }

    /// <summary>
    /// Max is INCLUSIVE!
    /// <para/> > If inMin = 0, inMax = 5 then results could be 0 to 5 with all numbers having equal chance of being picked
    /// </summary>
    public static int randNum(int inMin, int inMax)
    {
        // Unity's int Random.Range excludes its max, so adding 1 makes inMax reachable: randNum(0,
        // 5) calls Range(0, 6) and yields 0 to 5.
        return UnityEngine.Random.Range(inMin, inMax + 1);
    }
    public static float randNum(float inMin, float inMax)
    {
        // Unlike the int overload, no adjustment is made here; Unity's float Random.Range already
        // includes both bounds.
        return UnityEngine.Random.Range(inMin, inMax);
    }
    /// <summary>
    /// Max is INCLUSIVE!
    /// <para/> > ie: Random.Range(0, 6) returns 0-6
    /// </summary>
    /// <param name="inVal">ie: Random.Range(0, 6) returns 0-6</param>
    public static int randNum(int inVal)
    {
        // randNum(5) yields 0 to 5 inclusive.
        return randNum(0, inVal);
    }
    public static Vector3 randVect()
    {
        return randVect(1);
    }
    public static Vector3 randVect(int inVal)
    {
        // Each component is drawn on its own as an integer and divided by 100. For example,
        // randVect(2) gives components from -2.00 to 2.00 in 0.01 steps, filling a cube rather
        // than a sphere.
        return new Vector3((randNum(-inVal * 100, inVal * 100)) / 100f, (randNum(-inVal * 100, inVal * 100)) / 100f, (randNum(-inVal * 100, inVal * 100)) / 100f);
    }
    public static Vector3 randVect(float inVal)
    {
        // Because inVal * 100 is a float, the float randNum overload is chosen, so the components
        // are continuous in -inVal to inVal, not stepped.
        return new Vector3((randNum(-inVal * 100,inVal * 100)) / 100f, (randNum(-inVal * 100, inVal * 100)) / 100f, (randNum(-inVal * 100, inVal * 100)) / 100f);
    }
    /// <summary>
    /// Max is STILL INCLUSIVE ! yay
    /// </summary>
    public static Vector3 randVect(int inMin, int inMax)
    {
        // For example, inMin 1 and inMax 3 draw integers 100 to 300, giving components from 1.00
        // to 3.00.
        return new Vector3((randNum(inMin * 100, inMax * 100)) / 100f, (randNum(inMin * 100, inMax * 100)) / 100f, (randNum(inMin * 100, inMax * 100)) / 100f);
    }
    public static Vector2 randVect2(int inMin, int inMax)
    {
        // Same 0.01-step scheme as the int randVect, but for two components.
        return new Vector2((randNum(inMin * 100, inMax * 100)) / 100f, (randNum(inMin * 100, inMax * 100)) / 100f);
    }
    public static Vector2 randVect2(float inVal)
    {
        // The float bounds select the float randNum, so the components are continuous rather than
        // stepped.
        return new Vector2((randNum(-inVal * 100, inVal * 100)) / 100f, (randNum(-inVal * 100, inVal * 100)) / 100f);
    }
    public static Vector3 randFacingVect()
    {
        return randFacingVect(Vector3.up);
    }
    public static Vector3 randFacingVect(Vector3 inIgnoreAxis)
    {
        // Each axis is multiplied by 1 minus its inIgnoreAxis component, so Vector3.up zeroes y
        // and leaves a flat direction. If every kept component rolls 0, normalized returns the
        // zero vector.
        Vector3 forward = new Vector3((randNum(-100, 100) / 100f) * (1 - inIgnoreAxis.x),
            (randNum(-100, 100) / 100f) * (1 - inIgnoreAxis.y),
            (randNum(-100, 100) / 100f) * (1 - inIgnoreAxis.z)).normalized;

        return forward;
    }
    public static Quaternion randFacingRotation()
    {
        // Builds a rotation looking along a random horizontal direction with world up; a zero
        // direction from randFacingVect leaves Quaternion.LookRotation with nothing to face.
        return Quaternion.LookRotation(randFacingVect(Vector3.up));
    }
    public static Vector3 ReturnVectorNoY(Vector3 inOriginal)
    {
        // Vector3 is a struct, so only the local copy is flattened; the caller's vector keeps its
        // y.
        inOriginal.y = 0;
        return inOriginal;
    }
    public static float ReturnAngleBetweenPoints(Vector3 inStart, Vector3 point1, Vector3 point2)
    {
        // The result is the angle in degrees, 0 to 180, at inStart between the directions to the
        // two points.
        return Vector3.Angle(point1 - inStart, point2 - inStart);
    }
    public static int CompareRayDistance(RaycastHit a, RaycastHit b)
    {
        // Works as a Comparison<RaycastHit>, so sorting with it orders hits nearest first.
        return a.distance.CompareTo(b.distance);
    }
    /// <summary>
    /// make sure aimAt and fireFrom are the same Y value!
    /// <para/> > speed is increased to reach higher location based on difference between aimAt and fireFrom Y values
    /// <para/> > Make sure gravityMult is negatie when calculating
    /// </summary>
    public static Vector3 ReturnGravityArc_Direction(Vector3 aimAt, Vector3 fireFrom, float speed, float gravityMult, float heightBoostMult)
    {
        // The rotation tilts the straight line to the target, so the returned vector's length
        // equals the distance between the two points.
        Quaternion arcRotation = ReturnGravityArc_Rotation(aimAt, fireFrom, speed, gravityMult, heightBoostMult);

        return arcRotation * (aimAt - fireFrom);
    }
    private static Quaternion ReturnGravityArc_Rotation(Vector3 aimAt, Vector3 fireFrom, float speed, float gravityMult, float heightBoostMult)
    {
        // With Unity's default gravity of -9.81 on y and gravityMult 1, this is 9.81. A negative
        // gravityMult makes it negative, which clamps rad to 0 below.
        float gravityForce = -Physics.gravity.y * gravityMult;
        float dradius = (Vector3.Distance(aimAt, fireFrom));
        float dheight = (aimAt - fireFrom).y;

        // rad is sin(2θ) from the range formula d = v²·sin(2θ)/g. Clamping at 1 caps the launch
        // angle at 45 degrees when the target is out of reach at this speed.
        float rad = Mathf.Clamp01(gravityForce * dradius / (speed * speed));
        // Half the arcsine gives the low launch angle. For example, g 9.81, distance 10 and speed
        // 14 give 98.1/196 ≈ 0.5, so asin is 30 and the angle is 15 degrees. dheight *
        // heightBoostMult degrees are then added. The axis is perpendicular to both the shot and
        // world up.
        return Quaternion.AngleAxis(0.5f * Mathf.Asin(rad) * Mathf.Rad2Deg + dheight * heightBoostMult, Vector3.Cross(aimAt - fireFrom, Vector3.up));
    }



    public static Vector3 CalculateTrajectoryVelocity(Vector3 origin, Vector3 target, float t)
    {
        float vx = (target.x - origin.x) / t;
        float vz = (target.z - origin.z) / t;

        // Solves target = origin + v·t + ½·g·t² for each axis, with gravity acting only on y. For
        // example, from (0,0,0) to (10,0,0) with t = 2 and g = -9.81, this gives vx 5 and vy (0 +
        // 19.62)/2 = 9.81. t must not be 0.
        float vy = (target.y - origin.y - 0.5f * Physics.gravity.y * t * t) / t;

        return new Vector3(vx, vy, vz);
    }


    public static System.Collections.Generic.List<int> ReturnRandomUniqueNumbers(int count, int lowest, int highest)
    {
        System.Collections.Generic.List<int> temp = new System.Collections.Generic.List<int>();
        System.Collections.Generic.List<int> dropableIndex = new System.Collections.Generic.List<int>();
        // Builds the pool lowest to highest inclusive, e.g. 3 and 6 give [3, 4, 5, 6]. If highest
        // is below lowest, the pool stays empty.
        while (dropableIndex.Count <= highest - lowest) { dropableIndex.Add(lowest + dropableIndex.Count); }

        // Draws without replacement. A count larger than the pool returns the whole pool in random
        // order, and a count of 0 or less returns an empty list.
        while (temp.Count < count && dropableIndex.Count > 0)
        {
            int tempIndex = PriteVan.randNum(0, dropableIndex.Count - 1);
            temp.Add(dropableIndex[tempIndex]);
            dropableIndex.RemoveAt(tempIndex);
        }

        return temp;
    }
    public static float ShortenDecimal(float inFloat, int inZeroes)
    {
        // The scale is 10 times inZeroes, not a power of ten. With inZeroes 2, 1.23 becomes
        // floor(24.6)/20 = 1.2, and -1.23 becomes floor(-24.6)/20 = -1.25 because Floor rounds
        // down.
        return Mathf.Floor(10 * inZeroes * inFloat) / (10 * inZeroes);
    }
    public static bool CheckInRange(float x, float y, float dist)
    {
        // Inclusive on both ends: true when x lies in y - dist to y + dist.
        return ((x >= y - dist) && (x <= y + dist));
    }
    public static bool CheckInRange(Transform startObj, Transform checkObj, float dist)
    {
        return CheckInRange(startObj.position, checkObj.position, dist);
    }
    public static bool CheckInRange(GameObject startObj, GameObject checkObj, float dist)
    {
        return CheckInRange(startObj.transform.position, checkObj.transform.position, dist);
    }
    public static bool CheckInRange(World_Object startObj, World_Object checkObj, float dist)
    {
        return CheckInRange(startObj.myTransform.position, checkObj.myTransform.position, dist);
    }
    public static bool CheckInRange(Vector3 startPoint, Vector3 checkPoint, float dist)
    {
        // Both sides are squared, so a negative dist behaves like its absolute value.
        return (checkPoint - startPoint).sqrMagnitude <= dist * dist;
    }
    public static bool CheckInRange(World_Object startObj, World_Object checkObj, float distMin, float distMax)
    {
        return CheckInRange(startObj.myTransform.position, checkObj.myTransform.position, distMin, distMax);
    }
    public static bool CheckInRange(Vector3 startPoint, Vector3 checkPoint, float distMin, float distMax)
    {
        float distNow = (checkPoint - startPoint).sqrMagnitude;
        // True inside the shell between the two radii, both edges included, e.g. min 2 and max 5
        // accept squared distances 4 to 25.
        return distNow <= distMax * distMax && distNow >= distMin * distMin;
    }
    public static bool CheckInRange_WeightedY(World_Object startObj, World_Object checkObj, float dist, float weightedY_0_to_1)
    {
        return CheckInRange_WeightedY(startObj.Position, checkObj.Position, dist, weightedY_0_to_1);
    }
    public static bool CheckInRange_WeightedY(Vector3 startPoint, Vector3 checkPoint, float dist, float weightedY_0_to_1)
    {
        checkPoint = ReturnWeightedVectorY(startPoint, checkPoint, weightedY_0_to_1);
        return CheckInRange(startPoint, checkPoint, dist);
    }
    public static Vector3 ReturnWeightedVectorY(Vector3 startPoint, Vector3 checkPoint, float weightedY_0_to_1)
    {
        // First pulls y at most 1 unit toward the start, so a height gap of up to 1 disappears
        // entirely.
        checkPoint.y = Mathf.MoveTowards(checkPoint.y, startPoint.y, 1);
        // Then closes the remaining gap by the weight, which Lerp clamps to 0 to 1. For example,
        // start y 0, check y 5 and weight 0.5 go 5 → 4 → 2.
        checkPoint.y = Mathf.Lerp(checkPoint.y, startPoint.y, weightedY_0_to_1);
        return checkPoint;
    }
    public static bool CheckInBox(World_Object startObj, World_Object checkObj, float distanceButDoubled)
    {
        // distanceButDoubled is the full edge length of the cube, so 4 accepts points within 2
        // units of the center on each axis.
        return CheckInBox(startObj.Position, checkObj.Position, distanceButDoubled);
    }
    public static bool CheckInBox(Vector3 centerPoint, Vector3 checkPoint, float distanceButDoubled)
    {
        return CheckInBox(centerPoint, checkPoint, Vector3.one * distanceButDoubled);
    }
    public static bool CheckInBox(Vector3 centerPoint, Vector3 checkPoint, Vector3 inBoxDimensions)
    {
        // Bounds takes the full size and centers it, so each axis extends half of inBoxDimensions
        // to either side.
        Bounds bounds = new Bounds(centerPoint, inBoxDimensions);
        return bounds.Contains(checkPoint);
    }
    public static void DrawCheckBox(Vector3 centerPoint, Vector3 inBoxDimensions, Color inColor, float inTime)
    {
        // The twelve rays draw the box's edges: four on the top face, four on the bottom, and four
        // verticals. Each starts at a corner, and its vector length equals the edge length, shown
        // for inTime seconds.
        Debug.DrawRay(centerPoint + Vector3.left * inBoxDimensions.x / 2 + Vector3.back * inBoxDimensions.z / 2 + Vector3.up * inBoxDimensions.y / 2, Vector3.forward * inBoxDimensions.z, inColor, inTime);
        Debug.DrawRay(centerPoint + Vector3.left * inBoxDimensions.x / 2 + Vector3.back * inBoxDimensions.z / 2 + Vector3.up * inBoxDimensions.y / 2, Vector3.right * inBoxDimensions.x, inColor, inTime);
        Debug.DrawRay(centerPoint + Vector3.right * inBoxDimensions.x / 2 + Vector3.forward * inBoxDimensions.z / 2 + Vector3.up * inBoxDimensions.y / 2, Vector3.back * inBoxDimensions.z, inColor, inTime);
        Debug.DrawRay(centerPoint + Vector3.right * inBoxDimensions.x / 2 + Vector3.forward * inBoxDimensions.z / 2 + Vector3.up * inBoxDimensions.y / 2, Vector3.left * inBoxDimensions.x, inColor, inTime);
        Debug.DrawRay(centerPoint + Vector3.left * inBoxDimensions.x / 2 + Vector3.back * inBoxDimensions.z / 2 + Vector3.down * inBoxDimensions.y / 2, Vector3.forward * inBoxDimensions.z, inColor, inTime);
        Debug.DrawRay(centerPoint + Vector3.left * inBoxDimensions.x / 2 + Vector3.back * inBoxDimensions.z / 2 + Vector3.down * inBoxDimensions.y / 2, Vector3.right * inBoxDimensions.x, inColor, inTime);
        Debug.DrawRay(centerPoint + Vector3.right * inBoxDimensions.x / 2 + Vector3.forward * inBoxDimensions.z / 2 + Vector3.down * inBoxDimensions.y / 2, Vector3.back * inBoxDimensions.z, inColor, inTime);
        Debug.DrawRay(centerPoint + Vector3.right * inBoxDimensions.x / 2 + Vector3.forward * inBoxDimensions.z / 2 + Vector3.down * inBoxDimensions.y / 2, Vector3.left * inBoxDimensions.x, inColor, inTime);
        Debug.DrawRay(centerPoint + Vector3.left * inBoxDimensions.x / 2 + Vector3.back * inBoxDimensions.z / 2 + Vector3.up * inBoxDimensions.y / 2, Vector3.down * inBoxDimensions.y, inColor, inTime);
        Debug.DrawRay(centerPoint + Vector3.left * inBoxDimensions.x / 2 + Vector3.forward * inBoxDimensions.z / 2 + Vector3.up * inBoxDimensions.y / 2, Vector3.down * inBoxDimensions.y, inColor, inTime);
        Debug.DrawRay(centerPoint + Vector3.right * inBoxDimensions.x / 2 + Vector3.back * inBoxDimensions.z / 2 + Vector3.up * inBoxDimensions.y / 2, Vector3.down * inBoxDimensions.y, inColor, inTime);
        Debug.DrawRay(centerPoint + Vector3.right * inBoxDimensions.x / 2 + Vector3.forward * inBoxDimensions.z / 2 + Vector3.up * inBoxDimensions.y / 2, Vector3.down * inBoxDimensions.y, inColor, inTime);
    }
    public static bool ReturnObjectCloserToPoint(World_Object testObj, World_Object vsObj, Vector3 inPoint)
    {
        // Strict less-than, so equal distances return false.
        return (testObj.myTransform.position - inPoint).sqrMagnitude < (vsObj.myTransform.position - inPoint).sqrMagnitude;
    }
    public static World_Object ReturnClosestWorldObject(System.Collections.Generic.List<World_Object> inList, Vector3 inPoint)
    {
        // The default cap is compared against squared distance, so it allows roughly 3162 units.
        return ReturnClosestWorldObject(inList, inPoint, 9999999f);
    }
    public static World_Object ReturnClosestWorldObject(System.Collections.Generic.List<World_Object> inList, Vector3 inPoint, float maxDistance)
    {
        int returnIndex = -1;

        float distNow;
        for (int i = 0; i < inList.Count; i++)
        {
            distNow = (inPoint - inList[i].ReturnPositionForDistCheck()).sqrMagnitude;
            // maxDistance is compared directly against squared distance, then replaced by the best
            // squared distance so far. Strict less-than keeps the earlier entry on ties. Positions
            // come from ReturnPositionForDistCheck, not the transform.
            if (distNow < maxDistance)
            {
                returnIndex = i;
                maxDistance = distNow;
            }
        }

        // An empty list, or one with nothing under the cap, returns null.
        if (returnIndex <= -1) { return null; }

        return inList[returnIndex];
    }
    public static int Return01asPos1Neg1(int hand)
    {
        // Maps 0 to 1 and 1 to -1; other inputs follow the same line, e.g. 2 gives -3.
        return 1 - 2 * hand;
    }

    public static T RandomElement<T>(this T[] inArray)
    {
        // An empty array makes RandomIndex return 0, so indexing throws.
        return inArray[inArray.RandomIndex()];
    }
    public static T RandomElement<T>(this System.Collections.Generic.List<T> inList)
    {
        return inList[inList.RandomIndex()];
    }
    public static T RandomElement<T>(this System.Collections.Generic.HashSet<T> inHashSet)
    {
        // Copies the whole set into a new list on every call.
        return new System.Collections.Generic.List<T>(inHashSet).RandomElement();
    }
    public static System.Collections.Generic.IList<T> ShuffleList<T>(this System.Collections.Generic.IList<T> list)
    {
        RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider();
        int n = list.Count;
        while (n > 1)
        {
            byte[] box = new byte[4];
            do provider.GetBytes(box);
            while (!(BitConverter.ToUInt32(box, 0) < (uint)n * (UInt32.MaxValue / (uint)n)));
            // k falls in 0 to n - 1, and the element at k is swapped with the last unshuffled
            // slot. This is a Fisher–Yates shuffle done in place on the given list, which is also
            // returned.
            int k = (int)(BitConverter.ToUInt32(box, 0) % (uint)n);
            n--;
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
        return list;
    }
    public static int RandomIndex<T>(this T[] inArray)
    {
        // randNum's inclusive max makes Length - 1 the top index. An empty array yields 0, because
        // Random.Range(0, 0) returns 0.
        return randNum(0, inArray.Length - 1);
    }
    public static int RandomIndex<T>(this System.Collections.Generic.List<T> inList)
    {
        // As with arrays, an empty list yields index 0.
        return randNum(0, inList.Count - 1);
    }
    // list.Invert() reverses the list in place and returns a copy in the original order
    public static System.Collections.Generic.List<T> Invert<T>(this System.Collections.Generic.List<T> list)
    {
        System.Collections.Generic.List<T> clone = new System.Collections.Generic.List<T>(list);

        for (int i = 0; i < list.Count; i++)
        {
            // Reads from the clone so earlier writes cannot overwrite values still to be placed.
            // For example, [a, b, c] becomes [c, b, a] in place, and a new [a, b, c] is returned.
            list[i] = clone[(clone.Count - 1) - i];
        }

        return clone;
    }

    /// <summary>
    /// Returns the frame time reference, rarely needed
    /// <para/> > ie: 180f frametime on a 60hz screen
    /// <para/> > could become .5f if screen refreshes faster
    /// </summary>
    public static float ReturnFrameTime_Real()
    {
        // Measures the last frame in fixed steps, ignoring timeScale. With a 0.02 fixed step, a 60
        // Hz frame of about 0.0167 gives about 0.83.
        return Time.unscaledDeltaTime / Time.fixedDeltaTime;
    }
    /// <summary>
    /// Returns the frame time reference, rarely needed
    /// <para/> > ie: 180f frametime on a 60hz screen
    /// <para/> > could become .5f if screen refreshes faster
    /// </summary>
    public static float ReturnFrameTime_Scaled()
    {
        // Uses scaled deltaTime, so a timeScale of 0 returns 0.
        return Time.deltaTime / Time.fixedDeltaTime;
    }
    /// <summary>
    /// Check if reached inTimer while considering ScaledSceneTime, return Timer > -1 to fail
    /// </summary>
    public static bool ScaledTimerFrameReached(float inTimer)
    {
        return ScaledTimerFrameReached(inTimer, 0f);
    }
    /// <summary>
    /// Check if reached inTimer while considering ScaledSceneTime, return Timer > -1 to fail
    /// </summary>
    public static bool ScaledTimerFrameReached(float inTimer, float inThreshold)
    {
        // Scaled variants read Game_Manager.timeInSceneScaled; the Real variants below read
        // timeInSceneReal.
        return TimerFrameReached(inTimer, inThreshold, Game_Manager.timeInSceneScaled);
    }
    public static bool ScaledTimerFrameNotReached(float inTimer)
    {
        return ScaledTimerFrameNotReached(inTimer, 0f);
    }
    public static bool ScaledTimerFrameNotReached(float inTimer, float inThreshold)
    {
        return TimerFrameNotReached(inTimer, inThreshold, Game_Manager.timeInSceneScaled);
    }
    public static float ScaledTimeSinceFrame(float inTimer)
    {
        return TimeSinceFrame(inTimer, Game_Manager.timeInSceneScaled);
    }
    /// <summary>
    /// Check if reached inTimer while considering RealSceneTime, return Timer > -1 to fail
    /// </summary>
    public static bool RealTimerFrameReached(float inTimer)
    {
        return RealTimerFrameReached(inTimer, 0f);
    }
    public static bool RealTimerFrameReached(float inTimer, float inThreshold)
    {
        return TimerFrameReached(inTimer, inThreshold, Game_Manager.timeInSceneReal);
    }
    public static bool RealTimerFrameNotReached(float inTimer)
    {
        return RealTimerFrameNotReached(inTimer, 0f);
    }
    public static bool RealTimerFrameNotReached(float inTimer, float inThreshold)
    {
        return TimerFrameNotReached(inTimer, inThreshold, Game_Manager.timeInSceneReal);
    }
    public static float RealTimeSinceFrame(float inTimer)
    {
        return TimeSinceFrame(inTimer, Game_Manager.timeInSceneReal);
    }
    static bool TimerFrameReached(float inTimer, float inThreshold, float inScaledOrRealSceneTime)
    {
        // An unset timer, -1 or lower, never counts as reached. For example, timer 10 with
        // threshold 2 is reached once scene time hits 12.
        return inTimer > -1 && inScaledOrRealSceneTime >= inTimer + inThreshold;
    }
    static bool TimerFrameNotReached(float inTimer, float inThreshold, float inScaledOrRealSceneTime)
    {
        // Also false for an unset timer, so Reached and NotReached can both be false together. At
        // exactly inTimer + inThreshold, both are true.
        return inTimer > -1 && inScaledOrRealSceneTime <= inTimer + inThreshold;
    }
    static float TimeSinceFrame(float inTimer, float inScaledOrRealSceneTime)
    {
        // No unset check here: a timer of -1 returns scene time plus 1.
        return inScaledOrRealSceneTime - inTimer;
    }
    /// <summary>
    /// Transform inStart, int inLayer
    /// <para/> > Stops at layer
    /// </summary>
    public static T ReturnParentByType<T>(Transform inStart, int inLayer) where T : Component
    {
        // The climb continues only while a parent exists and sits on inLayer; the start object's
        // own layer is never checked.
        while (inStart.parent && inStart.parent.gameObject.layer == inLayer)
        {
            // GetComponentInParent searches inStart and every ancestor, not only those on inLayer.
            // A match above the layer boundary can still be returned when the first parent is on
            // the layer.
            T returnComponent = inStart.GetComponentInParent<T>();
            if (returnComponent)
            {
                return returnComponent;
            }
            else
            {
                inStart = inStart.parent;
            }
        }

        return null;
    }
    /// <summary>
    /// Pass Min Int value to prevent free passes on maximums
    /// </summary>
    public static void MaxValue(ref int inValue, int min)
    {
        // Raises inValue to min when it is lower, e.g. 3 with min 5 becomes 5, while 7 stays 7.
        inValue = Mathf.Max(inValue, min);
    }
    /// <summary>
    /// Add key with default value if missing
    /// </summary>
    public static void VerifyDictionaryKey<K, V>(System.Collections.Generic.Dictionary<K, V> inDict, K inKey, V inVal)
    {
        // An existing key keeps its current value.
        if (inDict.ContainsKey(inKey) == false) { inDict.Add(inKey, inVal); }
    }
    /// <summary>
    /// Return if key is used
    /// </summary>
    public static bool ReturnDictKeyBeingUsed<K, V>(System.Collections.Generic.Dictionary<K, V> inDict, K inKey)
    {
        // For a non-nullable value type V, the null comparison is always true, so this reduces to
        // ContainsKey.
        return inDict.ContainsKey(inKey) && inDict[inKey] != null;
    }
    public static void AddOrReplaceInDictionary<K, V>(System.Collections.Generic.Dictionary<K, V> inDict, K inKey, V inVal)
    {
        if (inDict.ContainsKey(inKey) == false) { inDict.Add(inKey, inVal); }
        else { inDict[inKey] = inVal; }
    }
    /// <summary>
    /// COOL
    /// </summary>
    public static T[] ReturnEnumArray<T>()
    {
        // T must be an enum type; Enum.GetValues throws ArgumentException otherwise.
        return (T[])System.Enum.GetValues(typeof(T));
    }

    /// <summary>
    /// Return random enum
    /// </summary>
    public static T ReturnRandomEnum<T>()
    {
        // Each entry in the enum's value array has an equal chance.
        return ReturnEnumArray<T>().RandomElement();
    }
    /// <summary>
    /// int -> enum
    /// </summary>
    public static bool AlterBoolByOperator(bool inCurrentVal, int inEnum)
    {
        // 0 maps to True, 1 to False, 2 to Toggle; any other int falls to the default and gives
        // false.
        return AlterBoolByOperator(inCurrentVal, (BoolOps)inEnum);
    }
    /// <summary>
    /// enum
    /// </summary>
    public static bool AlterBoolByOperator(bool inCurrentVal, BoolOps inOperator)
    {
        // False and any undefined value both return false.
        switch (inOperator)
        {
            case BoolOps.True:
                return true;
            case BoolOps.Toggle:
                return !inCurrentVal;
            default:
                return false;
        }
    }
    /// <summary>
    /// Member order sets the int values that the int overload casts from.
    /// </summary>
    public enum BoolOps
    {
        True,
        False,
        Toggle,
    }
    public static int AlterIntByOperator(int inCurrentVal, MathOps inOperator, int inOtherVal)
    {
        switch (inOperator)
        {
            case MathOps.Add:
                return inCurrentVal + inOtherVal;
            case MathOps.Subtract:
                return inCurrentVal - inOtherVal;
            case MathOps.Multiply:
                // Runs unchecked by default, so an overflowing product wraps around.
                return inCurrentVal * inOtherVal;
            case MathOps.Divide:
                // A zero divisor leaves the value unchanged. Integer division truncates toward
                // zero, so 7/2 is 3 and -7/2 is -3.
                if (inOtherVal == 0) { return inCurrentVal; }
                else { return inCurrentVal / inOtherVal; }
            case MathOps.Equals:
                return inOtherVal;
            default:
                return inCurrentVal;
        }
    }
    public enum MathOps
    {
        Add,
        Subtract,
        Multiply,
        Divide,
        Equals,
    }
    public enum RelationalOps
    {
        Equals,
        NotEqual,
        Greater,
        Lesser,
        GEqual,
        LEqual,
    }

    //finds all the enums by name in the reflection assembly
    public static Type GetEnumType(string enumName)
    {
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            // Assembly.GetType needs the namespace-qualified name and returns null when the type
            // is absent, e.g. the nested enum here is "PriteVan+BoolOps". A non-enum type with
            // that name is skipped, and the first enum found in any assembly wins.
            Type type = assembly.GetType(enumName);
            if (type == null)
                continue;
            if (type.IsEnum)
                return type;
        }
        return null;
    }
    public static Type GetClassType(string className)
    {
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            // Same search as GetEnumType; structs, enums and interfaces are skipped, and the first
            // class found wins.
            Type type = assembly.GetType(className);
            if (type == null)
                continue;
            if (type.IsClass)
                return type;
        }
        return null;
    }
}
