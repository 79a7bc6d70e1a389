/*
 * Adds two sequence helpers: one combines two sequences pairwise through a function and stops at
 * the shorter one, the other yields a lazy random reordering of a copied source.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorveRo.MyVegas.Mobile.Network  {

public static class EnumerableExtensions
{
	public static IEnumerable<T> Zip<A,B,T>(this IEnumerable<A> seqA, IEnumerable<B> seqB, Func<A, B, T> func) {
		// Because this is an iterator, these null checks run only once enumeration starts.
		if (seqA == null)
			throw new ArgumentNullException("seqA");
		if (seqB == null)
			throw new ArgumentNullException("seqB");

		using (var iteratorA = seqA.GetEnumerator())
		using (var iteratorB = seqB.GetEnumerator())
			while (iteratorA.MoveNext() && iteratorB.MoveNext())
				yield return func(iteratorA.Current, iteratorB.Current);
	}

	public static IEnumerable< T > Shuffle< T >( this IEnumerable< T > source ) 
	{
		var rng = new System.Random();
		T[] elements = source.ToArray(); 
		for ( int i = 0; i < elements.Length; i++ ) 
		{       
			// Picks only from the not-yet-yielded slots i..end, then refills that slot with
			// elements[i], so no element repeats.
			int swapIndex = rng.Next( i, elements.Length ); 
			yield return elements[ swapIndex ];
			elements[ swapIndex ] = elements[ i ];   
		} 
	}
}
}
