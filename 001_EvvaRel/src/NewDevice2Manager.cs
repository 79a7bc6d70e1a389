/*
 * Declares a Manager subclass whose static accessor returns null.
 */
using DorveRo.Network;

public class NewDevice2Manager : Manager
{

    public static NewDevice2Manager GetInstance()
    {
        return null;
    }
}
