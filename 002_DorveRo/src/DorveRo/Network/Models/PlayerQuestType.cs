/*
 * Quest kinds, where Single is zero and so the default.
 */
namespace DorveRo.Network.Models
{
    public enum PlayerQuestType
    {
        Single,
        Repeatable
    }
}
