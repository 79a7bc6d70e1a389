using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Adds tag and view filtering over the per-priority queues in the base dict.
/// </summary>
public class SequencePriorityQueue : PriorityQueue<Sequence>
{
    /// <summary>
    /// Removes all remaining Sequence objects held in the current <see cref="SequencePriorityQueue"/> that are not View Independent.
    /// </summary>
    public int RemoveViewDependentSequences()
    {
        int count = 0;
        foreach(var keyVal in dict)
        {
            var temp = keyVal.Value.ToList();
            count += temp.RemoveAll(seq => !seq.ViewIndependent);
            // Each queue is rebuilt from the filtered list so the surviving items keep their
            // relative order.
            dict[keyVal.Key] = new Queue<Sequence>(temp);
        }
        return count;
    }

    /// <summary>
    /// Removes all instances of Sequence objects with a matching Tag from the <see cref="SequencePriorityQueue"/>
    /// </summary>
    public int RemoveSequencesByTag(string tag)
    {
        int count = 0;
        foreach(var keyVal in dict)
        {
            var temp = keyVal.Value.ToList();
            count += temp.RemoveAll(seq => seq.Tag == tag);
            dict[keyVal.Key] = new Queue<Sequence>(temp);
        }
        return count;
    }

    /// <summary>
    /// Retrieves a collection of <see cref="Sequence"/> Objects with matching Tags from the <see cref="SequencePriorityQueue"/>
    /// <para>Returned Sequences are NOT removed from the <see cref="SequencePriorityQueue"/></para>
    /// </summary>
    public List<Sequence> GetSequencesByTag(string tag)
    {
        // Results are pushed onto a stack, so the returned list is in reverse of the order they
        // were found.
        Stack<Sequence> returnStack = new Stack<Sequence>();

        foreach(var keyVal in dict)
        {
            var temp = keyVal.Value.ToList();
            temp = temp.FindAll(seq => seq.Tag == tag);
            temp.ForEach(s => returnStack.Push(s));
        }

        List<Sequence> finalList = returnStack.ToList();
        return finalList;
    }

}
