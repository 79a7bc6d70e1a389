using UnityEngine;

public class ProgressiveLockView : MonoBehaviour
{
	[SerializeField] private tk2dTextMesh levelText; // this is our reference to the object with tk2dTextMesh on
	[SerializeField] private tk2dTextMesh levelTextShadow; // this is our reference to the shadow object with tk2dTextMesh on
	
	/// <summary>
	/// Writes the unlock level to both the text and its shadow, then parents the badge at localPos.
	/// </summary>
	public void Initialize(int levelUnlock, Transform parent, Vector3 localPos)
	{
    	if (levelText != null)
		{
			levelText.text = levelUnlock.ToString(); // set the text based on the level given
			// tk2d only rebuilds the mesh on Commit, so without it the new text would not appear.
			levelText.Commit(); // This is very important otherwise the level number won't update
		}

		if (levelTextShadow != null)
		{
			levelTextShadow.text = levelUnlock.ToString(); // set the text based on the level given
			levelTextShadow.Commit(); // This is very important otherwise the level number won't update
		}

        transform.parent = parent;
        transform.localPosition = localPos;
    }
}
