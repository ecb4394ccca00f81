/*
 * Pairs a game-time stamp with a world position for replay.
 */
using UnityEngine;

public class Frame {

    public float time;
    public Vector3 position;

    public Frame(float t, Vector3 p) {
        time = t;
        position = p;
    }
}
