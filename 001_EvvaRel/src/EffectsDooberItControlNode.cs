/*
 * Marks an object as claimed and records which EffectsDooberIt controller moves it.
 */
using UnityEngine;

public class EffectsDooberItControlNode : MonoBehaviour {

    public EffectsDooberIt controller;

}
