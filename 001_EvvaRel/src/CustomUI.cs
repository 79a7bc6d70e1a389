/// <summary>
/// Settings piece holding whether an object should be shown.
/// </summary>
[System.Serializable]
public class CustomUI : CustomUIBase
{
    public bool Show = true;

    public CustomUI ()
    {
        Show = true;
    }

    public CustomUI (CustomUI ui)
    {
        Show = ui.Show;
    }
}
