/*
 * Declares a Unity MonoBehaviour component that defines no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheatManager : MonoBehaviour {
}
