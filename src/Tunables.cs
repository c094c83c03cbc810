/*
 * Holds game-wide tuning values as mutable static fields: an audio switch, the photo-finish time,
 * and min/max bounds for horse top speed, acceleration, speed decay and whip effects. It also
 * holds bounds for four attributes and the mission counts between ads, rating prompts and friend
 * invites. Because these are fields rather than constants, any code can change them at runtime.
 */
using UnityEngine;

public static class Tunables {
    public static bool USE_AUDIO = true;
    public static float PHOTO_FINISH_TIME = 1.0f;

    public static float HORSE_PHYSICS_MAX_TOPSPEED = 22.0f;
    public static float HORSE_PHYSICS_MIN_TOPSPEED = 12.0f;
    /// <summary>
    /// Written as fractions of 25; they evaluate to 0.2 and 0.04.
    /// </summary>
    public static float HORSE_PHYSICS_MAX_ACCEL = 5.0f/25.0f;
    public static float HORSE_PHYSICS_MIN_ACCEL = 1.0f/25.0f;
    public static float HORSE_PHYSICS_MAX_SPEED_DECAY = 0.001f;
    public static float HORSE_PHYSICS_MIN_SPEED_DECAY = 0.001f;
    public static float HORSE_PHYSICS_MAX_WHIP_DROP = 0.1f;
    public static float HORSE_PHYSICS_MIN_WHIP_DROP = 0.01f;
    public static float HORSE_PHYSICS_MAX_WHIP_ADDITIVE = 0.03f;    
    public static float HORSE_PHYSICS_MIN_WHIP_ADDITIVE = 0.01f;


    public static float ATTR1_MIN = 100;
    public static float ATTR1_MAX = 600;
    public static float ATTR2_MIN = 100;
    public static float ATTR2_MAX = 600;
    public static float ATTR3_MIN = 100;
    public static float ATTR3_MAX = 600;
    public static float ATTR4_MIN = 100;
    public static float ATTR4_MAX = 600;

    public static int MISSIONS_BETWEEN_ADS = 7;
    public static int MISSIONS_BETWEEN_RATE_POPUP = 19;
    public static int MISSIONS_BETWEEN_INVITE_FRIENDS = 40;
}
