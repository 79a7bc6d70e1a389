/*
 * An empty subclass of Dialog that adds no members or behaviour of its own.
 */
using UnityEngine;

public class AllNodesGoldDialog : Dialog
{
    
}
