/*
 * Unity component exposing one tk2d text mesh, assigned in the editor, for a free-spins popup.
 */
using UnityEngine;

public class FreespinPopup : MonoBehaviour
{
    public tk2dTextMesh freespinsRemainingCount;
}
