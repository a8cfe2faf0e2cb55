/*
 * Carries the damage amount and world hit angle, in radians, for ApplyDamage messages.
 */
using UnityEngine;

public class ApplyDamageArgs : Object {

    public float damagePoints;
    public float worldHitAngleRad;

}
