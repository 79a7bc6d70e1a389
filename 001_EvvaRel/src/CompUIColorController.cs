/// <summary>
/// Component that applies the colour in Data to its own GameObject.
/// </summary>
[System.Serializable]
public class CompUIColorData
{
    public CompUIColor color;
}

class CompUIColorController : CompUIBaseController
{
    public CompUIColorData Data;

    public override void Create()
    {
    }    

    public override void Apply()
    {
        Data.color.Apply(gameObject);
    }
}
