/// <summary>
/// Waits until a DialogClosed event for the given dialog, or for any dialog when it is null, sets
/// WaitValue to false. The handler unsubscribes itself on that close.
/// </summary>
public class WaitUntilDialogCloses : WaitUntilBoolChanged
{
    protected Dialog CloseThisDialog = null;
    public void DialogCloses(Dialog d)
    {
        if (CloseThisDialog == null || d == CloseThisDialog)
        {
            EventManager.DialogClosed -= DialogCloses;
            WaitValue = false;
        }
    }
    public WaitUntilDialogCloses(Dialog waitingOnThisDialog)
    {
        CloseThisDialog = waitingOnThisDialog;
        EventManager.DialogClosed += DialogCloses;
    }
}
