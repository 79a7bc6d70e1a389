/*
 * Loads a TextAsset from Resources by path and exposes its text as a reader.
 */
using System.IO;
using UnityEngine;

namespace Uniject.Impl
{
	public class UnityResourceLoader : IResourceLoader
	{
		public TextReader openTextFile(string path)
		{
			return new StringReader(((TextAsset)Resources.Load(path, typeof(TextAsset))).text);
		}
	}
}
