/// <summary>
/// Component that ensures a tk2d text mesh exists, then applies the offset and text from Data.
/// </summary>
[System.Serializable]
public class CompUITextData
{
    public CompUIPosition Offset;
    public CompUIText Text;
}

class CompUITextController : CompUIBaseController
{
    public CompUITextData Data;

    public override void Create()
    {
        if (gameObject.GetComponent<tk2dTextMesh>() == null)
        {
            gameObject.AddComponent<tk2dTextMesh>();
        }
    }

    public override void Apply()
    {
        Data.Offset.Apply(gameObject);
        Data.Text.Apply(gameObject);
    }
}
