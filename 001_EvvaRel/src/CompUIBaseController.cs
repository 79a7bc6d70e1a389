/*
 * Awake calls Create so subclasses add their required components before anyone calls Apply.
 */
using UnityEngine;

public class CompUIBaseController : MonoBehaviour
{
		
    public virtual void Awake ()
    {
        Create ();
    }

    public virtual void Create ()
    {
    }

    public virtual void Apply ()
    {
    }

}
