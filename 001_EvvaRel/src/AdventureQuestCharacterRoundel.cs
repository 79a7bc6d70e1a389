/*
 * Drives a dialog roundel: it finds its text mesh and character sprite controller by child path,
 * then sets the character from a stage config and writes the dialog text.
 */
using UnityEngine;

public class AdventureQuestCharacterRoundel : MonoBehaviour
{
    private const string PATH_TO_TEXT = "Dialog/dialogText";
    private const string PATH_TO_CHARACTER = "Roundel/Symbol-CustomUISprite/character";

    private StageRoundelUIConfig _uiConfig;

    private tk2dTextMesh _dialog;
    private CustomUIObjectController _character;

    private void Awake()
    {
        CacheItems();
    }

    private void CacheItems()
    {
        _dialog = GameObjectUtils.GetChildGameObjectByName(gameObject, PATH_TO_TEXT).GetComponent<tk2dTextMesh>();
        _character = GameObjectUtils.GetChildGameObjectByName(gameObject, PATH_TO_CHARACTER).GetComponent<CustomUIObjectController>();
    }

    public void SetUpRoundel(StageRoundelUIConfig config)
    {
        _uiConfig = config;

        // Re-caches in case setup runs before Awake has found the children.
        if (_character == null)
        {
            CacheItems();
        }

        _character.SetupController(_uiConfig.RoundelCharacter, "main", string.Empty);
    }

    /// <summary>
    /// Uses the text mesh cached in Awake; unlike SetUpRoundel, it does not re-cache first.
    /// </summary>
    public void SetText(string text)
    {
        tk2dTextMeshUtils.SetText(_dialog, text);
    }
}
